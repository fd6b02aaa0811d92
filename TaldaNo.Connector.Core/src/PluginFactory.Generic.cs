using System;
using System.Collections.Generic;
using TaldaNo.Connector.Core;

namespace TaldaNo.Connector.Core
{
    //! A Factory class to prepare plugin instances for application to use
    public class PluginFactory<PluginInterface>: PluginFactory where PluginInterface : class
    {
        #region cached objects

        /// <summary>
        /// Filled once by CachedInstances, then the same list is returned on every later read.
        /// </summary>
        private List<PluginInterface> m_loadedInstances;
        #endregion

        public PluginFactory(List<string> directories)
            : base(typeof(PluginInterface), directories)
        {
        }

        public PluginFactory():
            base(typeof(PluginInterface), new List<string>())
        {
        }

        #region cached dlls
        //! Get the cached instances of the plugin
        /*! 
        Note that this is read-only list, we cache this list from your first invocation of this.
        Note also that this is thread-safe, therefore only first one will do the caching, others will
        just retrieve the cached instances.
        */
        public List<PluginInterface> CachedInstances
        {
            get
            {
                // Checked outside the lock so reads after the first fill take no lock, and checked
                // again inside it so only one thread runs the load.
                if (m_loadedInstances == null)
                {
                    lock(m_lockObj)
                    {
                        if (m_loadedInstances == null)
                        {
                            // Loads from the Types of the base class; the directories argument is
                            // passed but GetInstances does not read it.
                            m_loadedInstances = this.GetInstances(this.m_loadDirectories);
                        }
                    }
                }

                return m_loadedInstances;
            }
        }
        #endregion

        #region Load Plugins
        //! Get the instances of the plugin
        /*! 
        This will load the instances based on m_loadDirectories settings. Pay attention that this
        will reload the dlls everytime the method invoked.
        */
        public List<PluginInterface> Instances
        {
            // Builds new objects on every read. Callers that want one shared set use
            // CachedInstances.
            get { return this.GetInstances(this.m_loadDirectories); }
        }

        //! Get the instances of the plugin
        /*!
         \param directories The directories to search on
         \return The list of instances of plugin in the current thread directory
        */
        private List<PluginInterface> GetInstances(List<string> directories = null)
        {
            // A type that fails to construct is skipped, so the list can be shorter than Types and
            // may be empty.
            List<PluginInterface> intfs = new List<PluginInterface>();

            foreach (Type t in this.Types)
            {
                PluginInterface intf = this.LoadInterface(t);
                //! Add successfully loaded object to interfaces
                if (intf != null)
                {
                    intfs.Add(intf);
                }
            }

            return intfs;
        }

        /// <summary>
        /// Returns null both when the constructor throws and when the object does not implement
        /// PluginInterface. In the second case the "loaded" debug line is still written.
        /// </summary>
        private PluginInterface LoadInterface(Type type)
        {
            try
            {
                // Needs a public parameterless constructor. Any other type ends up in the catch.
                object obj = Activator.CreateInstance(type);
                this.m_logger.DebugFormat("Plugin instance loaded: {0} from {1}", type.FullName, type.Assembly.Location);
                return obj as PluginInterface;
            }
            catch (Exception ex)
            {
                this.m_logger.DebugFormat("Fail to load interface name: {0}, exception: {1}", type.FullName, ex);
                return null;
            }

        }
        #endregion

    }
}
