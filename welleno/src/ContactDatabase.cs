/*
 * Offers two lookup methods and one caching method, none of which reads its arguments: both
 * lookups return null for any input, and the caching method returns without doing anything.
 */
using System.Collections.Specialized;
using System.ComponentModel;


namespace BrareMex.Client.OutlookAddin {
        public class ContactDatabase{
                public string GetGALNameFromCache(StringCollection arg_lstFieldsToLookIn, StringCollection arg_lstFieldValuesToLookFor) {
                    return null;
                    }//GetGALNameFromCache

        public object GetGALFromCache(StringCollection arg_lstFieldsToLookIn, StringCollection arg_lstFieldValuesToLookFor, bool arg_bUseNumberSearch) 
        { return null; }
                

        /// <summary>
        /// Neither argument is read, so the worker gets no progress reports.
        /// </summary>
        public void CacheGAL(object arg_bForceRebuild, BackgroundWorker arg_bw) {
                        }
        }
    
}
