/*
 * Runs work on a BackgroundWorker while carrying two caller-supplied objects, an Outlook item and
 * a call object, for handlers to read through properties. When the worker is finalized, it
 * releases the COM reference held for the item; the call object is left alone. The event overrides
 * only forward to the base class.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace BrareMex.Client.OutlookAddin
{    
    class OutlookBackgroundWorker : BackgroundWorker
    {
        private Object  m_oOutlookItem;
        private Object  m_oCall;

        public OutlookBackgroundWorker()
            : base()
        {
            this.m_oOutlookItem = null;
        }

        /// <summary>
        /// Runs on the finalizer thread; ReleaseComObject lowers the item's
        /// runtime-callable-wrapper count, and the field is then cleared.
        /// </summary>
        ~OutlookBackgroundWorker()
        {
            if (null != this.m_oOutlookItem)
            {
                Marshal.ReleaseComObject(this.m_oOutlookItem);
                this.m_oOutlookItem = null;
            }
        }
                
        public Object OutlookItem
        {
            set
            {
                // Overwriting drops the earlier item without releasing it, so only the item held
                // at finalization gets released.
                m_oOutlookItem = value;
            }
            get
            {
                return m_oOutlookItem;
            }
        }
        public Object Call
        {
            set
            {
                m_oCall = value;
            }
            get
            {
                return m_oCall;
            }
        }

        /// <summary>
        /// Handlers attached to DoWork, ProgressChanged and RunWorkerCompleted still fire through
        /// these base calls.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            base.OnDoWork(e);
        }

        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            base.OnProgressChanged(e);
        }

        protected override void OnRunWorkerCompleted(RunWorkerCompletedEventArgs e)
        {
            base.OnRunWorkerCompleted(e);
        }


    }
}
