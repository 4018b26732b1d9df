/*
 * Holds one call entry: a number, an optional display name and a flag that marks the entry as a
 * separator. The four constructors cover different combinations of these values. A field that a
 * constructor does not set keeps its initializer, so Name defaults to an empty string and the
 * separator flag defaults to false. The properties read and write the fields directly, with no
 * checks, so a null number passed to a constructor stays null.
 */
using stdole;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Xml.Serialization;

namespace BrareMex.Client.OutlookAddin
{
    class CallButtonDesc
    {
        private bool m_bSeparator;
        private string m_sName = string.Empty;
        private string m_sNumber = string.Empty;

        //----------------------------------------------------
        public string Name
        {
            get
            {
                return m_sName;
            }
            set
            {
                m_sName = value;
            }
        }

        //----------------------------------------------------
        public string Number
        {
            get
            {
                return m_sNumber;
            }
            set
            {
                m_sNumber = value;
            }
        }

        //----------------------------------------------------
        public bool Seperator
        {
            get
            {
                return m_bSeparator;
            }
            set
            {
                m_bSeparator = value;
            }
        }

        //----------------------------------------------------
        public CallButtonDesc(string arg_sNumber, string arg_sName, bool arg_bSeparator)
        {
            m_sName = arg_sName;
            m_bSeparator = arg_bSeparator;
            m_sNumber = arg_sNumber;
        }

        /// <summary>
        /// The separator flag stays false.
        /// </summary>
        public CallButtonDesc(string arg_sNumber, string arg_sName)
        {
            m_sName = arg_sName;
            m_sNumber = arg_sNumber;
        }
        
        /// <summary>
        /// Name stays an empty string.
        /// </summary>
        public CallButtonDesc(string arg_sNumber, bool arg_bSeparator)
        {
            m_bSeparator = arg_bSeparator;
            m_sNumber = arg_sNumber;
        }

        /// <summary>
        /// Only the number is set, so Name stays empty and the separator flag stays false.
        /// </summary>
        public CallButtonDesc(string arg_sNumber)
        {
            m_sNumber = arg_sNumber;
        }
    }
}
