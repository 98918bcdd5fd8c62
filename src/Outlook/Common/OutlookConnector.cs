/*
 * Holds shared add-in state: the Outlook application, the Add-in Express forms collection item, a
 * Delegates object and a DataView of delegates. Each is a plain get/set property with no checks.
 * Nothing in this class assigns them, so callers must set a property before reading it.
 */
using Syvato.Client.Outlook;
using System.Windows.Forms;
using Syvato.Client.Outlook.Controls;
using System.Data;

namespace Syvato.Client.Outlook.Common
{
    public class OutlookConnector
    {
        Delegates delegateWindow = null;

        public Delegates DelegateWindow
        {
            get { return delegateWindow; }
            set { delegateWindow = value; }
        }
        public OutlookConnector()
        { }

        private static OutlookConnector instance = null;
        private global::Outlook._Application outlookApp;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsExplorerCollectionItem;

        private DataView _Delegates;
        public DataView Delegates
        {
            get { return _Delegates; }
            set { _Delegates = value; }
        }
        public global::Outlook._Application OutlookApplication
        {
            get { return outlookApp; }
            set { outlookApp = value; }
        }

        public AddinExpress.OL.ADXOlFormsCollectionItem FormCollectionItem
        {
            get { return adxOlFormsExplorerCollectionItem; }
            set { adxOlFormsExplorerCollectionItem = value; }
        }

        /// <summary>
        /// Creates the instance lazily on the first call and returns that same object afterwards.
        /// The public constructor can still create separate instances that GetInstance never
        /// returns.
        /// </summary>
        public static OutlookConnector GetInstance()
        {
            if (instance == null)
            {
                instance = new OutlookConnector();
            }
            return instance;
        }
    }
}
