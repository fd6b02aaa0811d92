using System;
using System.Security.Cryptography;

namespace TaldaNo.Connector.Core
{
    //! Cross thread safe random class
    /*! This class is thread-safe which keeps one random generator per thread, seeded using RNGCryptoServiceProvider */
    public static class Random
    {
        private const string THREADCONTEXT_KEY = "Connector.Core.Random.Instance";

        //! Instance property that keep track in thread context
        public static global::System.Random Instance
        {
            get
            {
                // The factory runs only when this thread has no value under the key, so each
                // thread seeds its own generator once and then reuses it.
                return ThreadContext.Value(THREADCONTEXT_KEY, new Func<System.Random>(() =>
                {
                    var data = new byte[4];
                    using (var rng = new RNGCryptoServiceProvider())
                    {
                        rng.GetBytes(data);
                    }
                    // A crypto seed keeps threads started at the same moment from sharing a
                    // sequence, as time-based seeds could.
                    return new global::System.Random(BitConverter.ToInt32(data, 0));
                }));
            }
        }
    }
}
