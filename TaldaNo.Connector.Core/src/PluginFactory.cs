using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TaldaNo.Connector.Core
{
	public class PluginFactory
	{
		private Type m_pluginType;
		protected List<string> m_loadDirectories;
		protected ILogger m_logger;
		protected List<Type> m_types;
		/// <summary>
		/// Matched as a case-insensitive substring of the full file path.
		/// </summary>
		private List<string> m_dllExcludes = new List<string>() { "SQLite.Interop.dll" };
		/// <summary>
		/// Matched as a prefix of the assembly's simple name. Assemblies that match are not scanned
		/// at all.
		/// </summary>
		private List<string> m_typeExcludes = new List<string>()
		{
			"System.",
			"Microsoft.",
			"DotNetOpenAuth."
		};
		protected object m_lockObj = new object();
		private List<string> m_inMemoryAssemblies = new List<string>();

		public List<Type> CachedTypes
		{
			get
			{
				// Scanned once on first read and reused after that. Types rescans on every call.
				if (m_types == null)
				{
					lock (m_lockObj)
					{
						m_types = GetTypes(m_loadDirectories);
					}
				}
				return m_types;
			}
		}

		public List<Type> Types
		{
			get { return GetTypes(m_loadDirectories); }
		}

		public PluginFactory(Type pluginType, IEnumerable<string> directories)
		{
			m_pluginType = pluginType;
			m_logger = CoreLogger.GetLogger(string.Format("PluginFactory:{0}", pluginType.ToString()));
			m_loadDirectories = directories.ToList();
			ResolveEventHandler addedHandler = new ResolveEventHandler(ResolvePluginDependencies);
			// Lets dependencies of plugin assemblies resolve from the same load directories.
			AppDomain.CurrentDomain.AssemblyResolve += addedHandler;
		}

		public PluginFactory(string assemblyQualifiedTypeName, List<string> directories)
			: this(Type.GetType(assemblyQualifiedTypeName, true), directories) {}

		/// <summary>
		/// Type loading failures are rather cryptic, and we never see the
		/// reason for them unless we log the loader exceptions. Hence this
		/// function.
		/// </summary>
		private void DumpLoaderExceptions(Exception e)
		{
			if (e is ReflectionTypeLoadException)
			{
				ReflectionTypeLoadException r = e as ReflectionTypeLoadException;
				foreach (Exception f in r.LoaderExceptions)
				{
					m_logger.DebugFormat("Loader exception: {0}", f);
				}
			}
		}

		/// <summary>
		/// Returns all types in the current AppDomain that match the current AppFactory<>
		/// context.
		/// </summary>
		/// <returns></returns>
		private List<Type> GetTypes(List<string> directories = null)
		{
			List<Type> types = new List<Type>();

			// first, enumerate the existing assemblies loaded into the current
			// app domain that match the <> of this factory. This is about 2 seconds
			// faster than doing reflection on everything.
			foreach (Assembly assem in AppDomain.CurrentDomain.GetAssemblies())
			{
				// Union drops duplicate types when several passes meet the same one.
				types = types.Union(LoadTypesFromAssembly(assem)).ToList();
				if (assem.IsDynamic == false)
				{
					// Recorded so the directory scan skips files already loaded. That check
					// compares exact path strings.
					m_inMemoryAssemblies.Add(assem.Location);
					if (string.IsNullOrEmpty(assem.CodeBase) == false)
					{
						m_inMemoryAssemblies.Add(assem.CodeBase);
					}
				}
			}

			if (directories != null && directories.Count > 0)
			{
				// then we also probe all directories for any assemblies that
				// contain plugins (if they havne't been loaded already). Usually
				// we only look at run_dir/connector_dir/Plugins.
				foreach (string d in directories)
				{
					if (Directory.Exists(d))
					{
						foreach (string f in Directory.GetFiles(d, "*.dll"))
						{
							try
							{
								string exclude;
								if (m_dllExcludes != null)
								{
#pragma warning disable 168
									exclude = m_dllExcludes.FirstOrDefault(s => f.ToLowerInvariant().Contains(s.ToLowerInvariant()));
#pragma warning restore 168
								}
								else
								{
									exclude = null;
								}

								if (string.IsNullOrEmpty(exclude) && m_inMemoryAssemblies.Contains(f) == false)
								{
									// LoadFrom loads into the load-from context. Its dependencies
									// then go through ResolvePluginDependencies if the runtime
									// cannot find them.
									Assembly a = Assembly.LoadFrom(f);
									m_inMemoryAssemblies.Add(f);
									m_inMemoryAssemblies.Add(a.Location);
									m_inMemoryAssemblies.Add(a.CodeBase);
									types = types.Union(LoadTypesFromAssembly(a)).ToList();
								}
							}
							catch (Exception e)
							{
								// we can attempt to load e.g. non-.Net DLLs here, or anything that
								// we don't have permissions to.
								m_logger.DebugFormat("Fail to load assembly: {0}, exception: {1}", f, e);
								DumpLoaderExceptions(e);
							}
						}
					}
				}
			}

			// then we log what we found
			foreach (Type t in types)
			{
				m_logger.DebugFormat("Plugin type found: {0} in {1}", t.FullName, t.Assembly.Location);
			}

			return types;
		}

		/// <summary>
		/// Loads plugin types from an assembly. This function uses the pluginType
		/// variable from the factory, and then searches the assembly for types that
		/// implement this type (either interface or as base class)
		/// </summary>
		private List<Type> LoadTypesFromAssembly(Assembly assembly)
		{
			List<Type> types = new List<Type>();
			try
			{
				if (string.IsNullOrEmpty(
#pragma warning disable 168
					m_typeExcludes?.FirstOrDefault(s => assembly.GetName().Name.StartsWith(s)) ?? string.Empty)
#pragma warning disable 168
				)
				{
					foreach (Type t in assembly.GetTypes())
					{
						// Only public, concrete classes qualify.
						if (t != null && t.IsClass && !t.IsNotPublic && !t.IsAbstract && !types.Contains(t))
						{
							try
							{
								Type[] interfaces = t.GetInterfaces();
								// Qualifies if it implements m_pluginType as an interface or
								// derives from it as a class.
								if ((interfaces != null && interfaces.Contains(m_pluginType))
								    || t.IsSubclassOf(m_pluginType))
								{
									types.Add(t);
								}
							}
							catch (Exception e)
							{
								// we can attempt to reflect on alien types here, but it's not a big deal
								m_logger.DebugFormat("Fail to reflect type: {0}, exception: {1}", t.FullName, e);
								DumpLoaderExceptions(e);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				m_logger.DebugFormat("Failed to load any types from {0}: {1}", assembly.FullName, e);
				DumpLoaderExceptions(e);
			}

			return types;
		}

		private Assembly ResolvePluginDependencies(object sender, ResolveEventArgs args)
		{
			// "Foo, Version=..., Culture=..." becomes "Foo.dll". A name without a comma just gets
			// ".dll" added.
			int commaPos = args.Name.IndexOf(",");
			string assemblyFileName = commaPos > 0
				? (args.Name.Substring(0, commaPos) + ".dll") : (args.Name + ".dll");

			foreach (string loadDir in m_loadDirectories)
			{
				string path = Path.Combine(loadDir, assemblyFileName);
				if (File.Exists(path) == false)
				{
					m_logger.DebugFormat("Assembly {0} not found at {1}", args.Name, path);
				}
				else
				{
					m_logger.DebugFormat("Assembly {0} found at {1}", args.Name, path);
					try
					{
						Assembly assembly = Assembly.LoadFrom(path);
						m_logger.DebugFormat("Assembly {0} loaded from {1}", args.Name, path);
						return assembly;
					}
					catch (Exception e)
					{
						m_logger.ErrorFormat("Assembly {0} failed to load from {1}: {2}", args.Name, path, e);
					}
				}
			}

			// Null lets the runtime go on to any other resolvers or fail the load.
			return null;
		}
	}
}
