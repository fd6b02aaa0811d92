/*
 * Trims assembly-qualified type names down to the type name and assembly name, dropping everything
 * after the second top-level comma, so the same type from different assembly versions yields the
 * same string. Neutralize starts a recursive walk over the characters: NeutralizeTypeName copies
 * text up to that comma, and NeutralizeArrayTypeName copies bracketed text, handing each nested
 * '[' back to NeutralizeTypeName so generic arguments are trimmed the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TaldaNo.Connector.Rpc
{
    internal class TypeSystem
    {
        public TypeSystem()
        {
        }

        // Methods

        public static bool Equals(string type1, string type2)
        {
            type1 = Neutralize(type1);
            type2 = Neutralize(type2);

            return StringComparer.Ordinal.Equals(type1, type2);
        }

        public static Type GetType(string typeName)
        {
            return Type.GetType(Neutralize(typeName));
        }

        public static string GetTypeName(Type type)
        {
            return Neutralize(type.AssemblyQualifiedName);
        }

        private static string Neutralize(string typeName)
        {
            // Null or empty input yields null, so Equals counts any two such names as equal.
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            var neutralize = new StringBuilder();
            using (var enumerator = typeName.GetEnumerator())
            {
                NeutralizeTypeName(enumerator, neutralize);
            }

            return neutralize.ToString();
        }

        private static void NeutralizeArrayTypeName(IEnumerator<char> typeName, StringBuilder neutralize)
        {
            while (typeName.MoveNext())
            {
                var ch = typeName.Current;
                neutralize.Append(ch);

                switch (ch)
                {
                    case ']':
                        return;

                    // A nested '[' opens one generic argument, which NeutralizeTypeName trims up
                    // to its closing ']'.
                    case '[':
                        NeutralizeTypeName(typeName, neutralize);
                        break;
                    default:
                        break;
                }
            }
        }

        private static void NeutralizeTypeName(IEnumerator<char> typeName, StringBuilder neutralize)
        {
            // The first comma is kept; the second drops the count to zero and stops all further
            // output at this level.
            var cut = 2;

            while (typeName.MoveNext())
            {
                var ch = typeName.Current;

                switch (ch)
                {
                    case ',':
                        if (cut > 0)
                        {
                            cut -= 1;
                        }

                        if (cut > 0)
                        {
                            neutralize.Append(ch);
                        }
                        break;

                    case '[':
                        if (cut > 0)
                        {
                            neutralize.Append(ch);
                        }

                        // Covers array suffixes such as "[]" and generic argument lists such as
                        // "[[T, Lib, Version=...]]".
                        NeutralizeArrayTypeName(typeName, neutralize);
                        break;

                    // This bracket ends a nested argument and returns control to
                    // NeutralizeArrayTypeName.
                    case ']':
                        neutralize.Append(']');
                        return;

                    default:
                        if (cut > 0)
                        {
                            neutralize.Append(ch);
                        }
                        break;
                }
            }
        }

    }
}
