/*
 * Builds LDAP search filter strings through static factory methods that return immutable
 * SearchFilter objects, and ToString gives the finished text. SimpleSearchFilter renders one
 * "(attribute operator value)" term, and CombinationFilter joins the text of child filters under
 * &, | or !. Values reach SimpleSearchFilter already escaped by EncodeFilterValue or by byte
 * escaping, apart from wildcards and numbers the factories add themselves. Each concrete filter
 * serializes only its finished string, under the key "m_filter".
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Text;
using TaldaNo.Connector.Core.Properties;

namespace TaldaNo.Connector.Core.DirectoryServices {
	[Serializable]
	public abstract class SearchFilter : ISerializable {
		private const string WILDCARD = "*";

		[Serializable]
		private class CombinationFilter : SearchFilter {
			public enum Operation {
				And,
				Or,
				Not
			}

			private readonly string m_filter;

			protected sealed override string Filter => m_filter;

			/// <summary>
			/// Null children are skipped, and multipleFilters turns true once a second non-null
			/// child is appended. Example: And(a, null, b) gives "(&amp;" + a + b + ")", and And(a)
			/// gives a unchanged. Not(a) always wraps, giving "(!" + a + ")". No non-null children
			/// gives an empty string.
			/// </summary>
			public CombinationFilter(Operation op, SearchFilter[] filters) {
				var filtersContent = new StringBuilder();
				var multipleFilters = false;
				foreach (var filter in filters)
					if (filter != null) {
						if (filtersContent.Length > 0)
							multipleFilters = true;

						filtersContent.Append(filter.Filter);
					}

				string prefix;
				switch (op) {
					case Operation.And:
						prefix = "&";
						break;
					case Operation.Or:
						prefix = "|";
						break;
					case Operation.Not:
						prefix = "!";
						break;
					default:
						throw new NotImplementedException(Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
				}

				m_filter = filtersContent.Length == 0
							   ? string.Empty
							   : multipleFilters || op == Operation.Not
								   ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}{1})", prefix, filtersContent.ToString())
								   : filtersContent.ToString();
			}

			/// <summary>
			/// The key read here must match the one written in GetObjectData, or deserialization
			/// fails.
			/// </summary>
			protected CombinationFilter(SerializationInfo info, StreamingContext context) {
				m_filter = info.GetString("m_filter");
			}

			public override void GetObjectData(SerializationInfo info, StreamingContext context) {
				info.AddValue("m_filter", m_filter);
			}
		}

		[Serializable]
		private class SimpleSearchFilter : SearchFilter {
			public enum Operation {
				Equals,
				BitwiseAnd
			}

			private readonly string m_filter;

			protected sealed override string Filter => m_filter;

			public SimpleSearchFilter(AttributeType attribute, Operation op, string value) {
				string strOperator;
				switch (op) {
					case Operation.Equals:
						strOperator = "=";
						break;
					case Operation.BitwiseAnd:
						// BitwiseAnd is written as an extensible match using this matching-rule
						// OID. For example, BitwiseAnd(attr, 2) yields
						// "(name:1.2.840.113556.1.4.803:=2)", where name is
						// attribute.AttributeName.
						strOperator = ":1.2.840.113556.1.4.803:=";
						break;
					default:
						throw new NotImplementedException(Resources.ERROR_NOT_IMPLEMENTED_EXCEPTION);
				}

				// value is inserted verbatim, so every factory must escape it before calling.
				m_filter = string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}{1}{2})", attribute.AttributeName, strOperator, value);
			}

			protected SimpleSearchFilter(SerializationInfo info, StreamingContext context) {
				m_filter = info.GetString("m_filter");
			}

			public override void GetObjectData(SerializationInfo info, StreamingContext context) {
				info.AddValue("m_filter", m_filter);
			}
		}

		protected abstract string Filter { get; }

		public static SearchFilter And(params SearchFilter[] conditions) => new CombinationFilter(CombinationFilter.Operation.And, conditions);
		public static SearchFilter BitwiseAnd(AttributeType attribute, uint bit) => new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.BitwiseAnd, bit.ToString(CultureInfo.InvariantCulture));

		/// <summary>
		/// Writes a leading wildcard, then each encoded part followed by a wildcard, so ("ab","cd")
		/// gives "*ab*cd*". An empty array yields just "*", the same filter as Present.
		/// </summary>
		public static SearchFilter Contains(AttributeType attribute, params string[] value) {
			if (value == null)
				throw new ArgumentNullException("value");

			var sb = new StringBuilder(WILDCARD);
			Array.ForEach(value, s => {
				sb.Append(EncodeFilterValue(s));
				sb.Append(WILDCARD);
			});
			return new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, sb.ToString());
		}

		/// <summary>
		/// Escapes space, *, \, /, (, ) and NUL as a backslash plus the hex code, so "a(b" becomes
		/// "a\28b". Other characters pass through unchanged, and a null value gives "". X2 is a
		/// minimum width, so a char above 0xFF produces more than two digits.
		/// </summary>
		private static string EncodeFilterValue(string val) {
			var result = new StringBuilder();
			if (val != null)
				foreach (var c in val) {
					// When the value is all spaces, every character is escaped, so "  " becomes
					// "\20\20".
					if (val.Trim(' ').Length == 0) {
						result.AppendFormat("\\{0:X2}", (int) c);
						continue;
					}

					switch (c) {
						case ' ':
						case '*':
						case '\\':
						case '/':
						case '(':
						case ')':
						case '\0': {
							result.AppendFormat("\\{0:X2}", (int) c);
							break;
						}
						default:
							result.Append(c);
							break;
					}
				}

			return result.ToString();
		}

		/// <summary>
		/// Puts a wildcard before each encoded part, so ("ab","cd") gives "*ab*cd". An empty array
		/// gives an empty value, "(name=)".
		/// </summary>
		public static SearchFilter EndsWith(AttributeType attribute, params string[] value) {
			if (value == null)
				throw new ArgumentNullException("value");

			var sb = new StringBuilder();
			Array.ForEach(value, s => {
				sb.Append(WILDCARD);
				sb.Append(EncodeFilterValue(s));
			});
			return new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, sb.ToString());
		}

		public static SearchFilter EqualityMatch(AttributeType attribute, string value) {
			if (value == null)
				throw new ArgumentNullException("value");

			return new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, EncodeFilterValue(value));
		}

		/// <summary>
		/// Escapes every byte, with no exceptions, so {0x01, 0xAB} becomes "\01\AB" and no raw byte
		/// reaches the filter text.
		/// </summary>
		public static SearchFilter EqualityMatch(AttributeType attribute, byte[] value) {
			if (value == null)
				throw new ArgumentNullException("value");

			var escapedValue = new StringBuilder();
			foreach (var b in value)
				escapedValue.AppendFormat("\\{0:X2}", b);
			return new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, escapedValue.ToString());
		}

		/// <summary>
		/// Matches ObjectCategory against the class name through EqualityMatch, so the name is
		/// escaped and a null name throws ArgumentNullException.
		/// </summary>
		public static SearchFilter IsClass(ClassType classType) => EqualityMatch(AttributeType.ObjectCategory, classType.Name);
		public static SearchFilter Not(SearchFilter condition) => new CombinationFilter(CombinationFilter.Operation.Not, new[] {condition});
		public static SearchFilter Or(params SearchFilter[] conditions) => new CombinationFilter(CombinationFilter.Operation.Or, conditions);
		public static SearchFilter Present(AttributeType attribute) => new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, WILDCARD);

		/// <summary>
		/// Appends a wildcard after each encoded part, so ("ab","cd") gives "ab*cd*". An empty
		/// array gives an empty value.
		/// </summary>
		public static SearchFilter StartsWith(AttributeType attribute, params string[] value) {
			if (value == null)
				throw new ArgumentNullException("value");

			var sb = new StringBuilder();
			Array.ForEach(value, s => {
				sb.Append(EncodeFilterValue(s));
				sb.Append(WILDCARD);
			});
			return new SimpleSearchFilter(attribute, SimpleSearchFilter.Operation.Equals, sb.ToString());
		}

		/// <summary>
		/// Returns the finished filter text, which is an empty string for a combination built with
		/// no non-null children.
		/// </summary>
		public override string ToString() => Filter;

		public abstract void GetObjectData(SerializationInfo info, StreamingContext context);
	}
}
