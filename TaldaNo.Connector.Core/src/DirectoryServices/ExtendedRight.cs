/*
 * Builds a fixed set of four ExtendedRight instances, each pairing a name with a fixed Guid, once
 * in the static constructor, and stores them in a name-keyed dictionary. The static properties
 * look instances up in that dictionary, so each call returns the same shared object for a given
 * right.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;

namespace TaldaNo.Connector.Core.DirectoryServices
{
    public class ExtendedRight
    {
        private const string RESET_PASSWORD = "User-Force-Change-Password";
        private const string CHANGE_PASSWORD = "User-Change-Password";
        private const string SEND_AS = "Send-As";
        private const string RECEIVE_AS = "Receive-As";

        /// <summary>
        /// Filled only by the static constructor. Each static property reads it with one of the
        /// name constants, so a constant without a matching entry makes that property throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, ExtendedRight> g_rightsByName;

        private string m_name;

        private Guid     m_guid;

        public static ExtendedRight ChangePassword
        {
            get {return g_rightsByName[CHANGE_PASSWORD]; }
        }

        public Guid Guid
        {
            get { return m_guid; }
        }

        public string Name
        {
            get { return m_name; }
        }

        public static ExtendedRight ReceiveAs
        {
            get { return g_rightsByName[RECEIVE_AS]; }
        }

        public static ExtendedRight ResetPassword
        {
            get { return g_rightsByName[RESET_PASSWORD]; }
        }

        public static ExtendedRight SendAs
        {
            get { return g_rightsByName[SEND_AS]; }
        }

        /// <summary>
        /// Runs before any static member is first used, so the dictionary is complete before a
        /// property reads it. Adding two rights with the same name would throw here.
        /// </summary>
        static ExtendedRight()
        {
            g_rightsByName = new Dictionary<string, ExtendedRight>();

            var right = new ExtendedRight
                            {
                                m_name = CHANGE_PASSWORD,
                                m_guid = new Guid("ab721a53-1e2f-11d0-9819-00aa0040529b"),
                            };
            g_rightsByName.Add(right.m_name, right);

            right = new ExtendedRight
                        {
                            m_name = RESET_PASSWORD,
                            m_guid = new Guid("00299570-246d-11d0-a768-00aa006e0529"),
                        };
            g_rightsByName.Add(right.m_name, right);

            right = new ExtendedRight
                        {
                            m_name = SEND_AS,
                            m_guid = new Guid("ab721a54-1e2f-11d0-9819-00aa0040529b"),
                        };
            g_rightsByName.Add(right.m_name, right);

            right = new ExtendedRight
                        {
                            m_name = RECEIVE_AS,
                            m_guid = new Guid("ab721a56-1e2f-11d0-9819-00aa0040529b"),
                        };
            g_rightsByName.Add(right.m_name, right);
		}

        /// <summary>
        /// Private, so no code outside this class can create extra rights beyond the four built
        /// above.
        /// </summary>
        private ExtendedRight()
        {
        }
    }
}
