/*
 * Adds an Outlook add-in that marks calendar, task and contact items for synchronization with a
 * remote server, runs that synchronization on demand, and sends selected emails to a server-side
 * registration profile. AddinInitialize loads settings from the registry and localizes the ribbon
 * and command bar captions. AddinStartupComplete builds the profile buttons, connects folder event
 * sinks and hands the forms collection and application to the OutlookConnector singleton. Menu and
 * ribbon buttons then call the Sync* methods, which read and write the SyncWithSyvato,
 * SyvatoItemId, RegisteredInSyvato and IsDeletedFromSyvato user properties on Outlook items and
 * save last-sync timestamps. The state shared between methods is the static selectedItemIdList,
 * the cached profile list and DataSet, and securityManager1, whose DisableOOMWarnings flag is
 * switched on around bulk object-model access and switched off in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using System.Web.Services.Protocols;
using System.Threading;




using Syvato.Client.Core;
using Syvato.Client.Outlook;
using Syvato.Client.Outlook.Common;
using Syvato.Client.Outlook.EmailRegistration;
using Syvato.Client.Outlook.Utilities;
using Syvato.Client.Outlook.Forms;
using Syvato.Client.Outlook.ContactsSynchronizer;
using Syvato.Client.Outlook.TasksSynchronizer;
using Syvato.Client.Outlook.CalendarSynchronizer;

namespace GalvaTia
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using AddinExpress.MSO;
    using AddinExpress.OL;

    /// <summary>
    ///   Add-in Express Add-in Module
    /// </summary>
    [GuidAttribute("70773818-45A6-462E-890A-AD9F6C40776E"), ProgId("GalvaTia.AddinModule")]
    public class AddinModule : AddinExpress.MSO.ADXAddinModule
    {
        /// <summary>
        /// Ids of the selected Outlook items that already carry a positive SyvatoItemId. Explorer
        /// selection changes, new inspectors and inspector activation each clear and refill it, so
        /// at any moment it describes only the latest of those events.
        /// </summary>
        public static List<int> selectedItemIdList = new List<int>();

        /// <summary>
        /// Cache behind EmailRegistrationProfileList. It stays null until the first read and also
        /// stays null when the service returns no DataSet, so each later read asks the service
        /// again.
        /// </summary>
        private List<Syvato.Client.Outlook.EmailRegistration.EmailRegistrationProfile> m_emailRegistrationProfileList;

        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        private AddinExpress.MSO.ADXRibbonTab ribbonSyvato;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        private AddinExpress.MSO.ADXRibbonCheckBox adxRbnChkSyncSyvato;
        private System.Windows.Forms.ImageList imgLstSyvato;

        private AddinExpress.MSO.ADXRibbonTab adxRabTaskSyvato;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup3;        

        private AddinExpress.OL.ADXOlFormsManager adxSyvatoFormsManager;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionForNavigation;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsCollectionForDelegates;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;

        private AddinExpress.MSO.ADXOlInspectorCommandBar adxOlInspectorCmdBarTask;
        private AddinExpress.MSO.ADXCommandBarAdvancedControl adxCommandBarAdvancedControl1;
        private CheckBox chkBoxTaskSync;

        private AddinExpress.MSO.ADXOlInspectorCommandBar adxOlInspectorCmdBarAppoinment;
        private AddinExpress.MSO.ADXCommandBarAdvancedControl adxCommandBarAdvancedControl2;
        private CheckBox chkBoxAppoinmentSync;

        private AddinExpress.MSO.ADXRibbonTab adxRibbonContactSyncTab;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonContactGroup;
        private AddinExpress.MSO.ADXRibbonCheckBox adxChkSyncContact;

        private AddinExpress.MSO.ADXRibbonCheckBox adxRbnChkSyncTaskSyvato;

        private AddinExpress.MSO.ADXCommandBarButton adxSyvatoSyncContacts;

        private CheckBox chkContactSynchToSyvato;

        private AddinExpress.ToolbarControls.ADXOutlookControlAdapter adxOutlookControlAdapter1;

        private AddinExpress.MSO.ADXOlInspectorCommandBar adxOlInspectorCommandBarContacts;
        private AddinExpress.MSO.ADXCommandBarAdvancedControl adxCommandBarAdvancedControl3;

        private AddinExpress.MSO.ADXOlExplorerCommandBar adxOlExpCmdBarSync;
        private AddinExpress.MSO.ADXCommandBarPopup adxCmdBarPopupSyncAll;
        private AddinExpress.MSO.ADXCommandBarButton adxCmdBtnSyncCalendar;
        private AddinExpress.MSO.ADXCommandBarButton adxCmdBtnSyncTask;
        private AddinExpress.MSO.ADXCommandBarButton adxCmdBtnSyncContact;
        private AddinExpress.MSO.ADXCommandBarPopup adxOlExpCmdBarRegistry;
        private AddinExpress.MSO.ADXCommandBarButton adxCmdBtnAll;
        private AddinExpress.MSO.ADXCommandBarControl adxCommandBarControl1;

        /// <summary>
        /// Folder event sinks for the calendar, tasks and contacts folders. They are created in
        /// AddUpdateEvents at startup and disposed at shutdown, and the null checks there cover a
        /// shutdown that comes before startup has finished.
        /// </summary>
        private OutlookItemsEventsForCalendar calendarEvents = null;
        private OutlookItemsEventsClassForTask taskEvents = null;
        private OutlookItemsEventsClassForContacts contactsEvents = null;
        /// <summary>
        /// Its DisableOOMWarnings flag is set to true before each bulk read or write of Outlook
        /// items and reset to false in a finally block, so it never stays on after an exception.
        /// </summary>
        private AddinExpress.Outlook.SecurityManager securityManager1;
        /// <summary>
        /// Wrapper for the classic "Context Menu" command bar. DoCommandBarsUpdate creates it once
        /// and then points it at the current command bar object on each update.
        /// </summary>
        private ADXCommandBar adxCommandBar = null;

        private AddinExpress.MSO.ADXRibbonTab ribbonTabMail;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton1;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton2;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton3;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton4;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu2;
        private AddinExpress.MSO.ADXRibbonTab ribbonTabTasks;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup4;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu3;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton5;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton6;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton7;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton8;
        private AddinExpress.MSO.ADXRibbonTab ribbonTabContacts;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup5;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu5;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton9;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton10;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton11;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton12;
        private AddinExpress.MSO.ADXRibbonTab ribbonTabCalendar;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup6;
        private AddinExpress.MSO.ADXRibbonMenu adxRibbonMenu7;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton13;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton14;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton15;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonButton16;
        private ADXContextMenu contextMenuMail;
        private ADXCommandBarPopup contextMenuSectionEmailRegister;
        private ADXRibbonContextMenu contextMenuMailRibbon;
        private ADXRibbonMenu contextMenuSectionEmailRegisterRibbon;
        /// <summary>
        /// Raw profile rows, with column 0 holding the id and column 1 the name. The
        /// EmailRegistrationProfileList getter fills it and ProcessEmails refreshes it, and
        /// DoCommandBarsUpdate builds context-menu buttons directly from these rows.
        /// </summary>
        private System.Data.DataSet EmailProfilesForRegistration = null;

        /// <summary>
        /// Owner of the designer-created components. GetContainer recreates it if it is ever null.
        /// </summary>
        private System.ComponentModel.IContainer components;



        /// <summary>
        /// Subscribes to AddinInitialize before InitializeComponent runs, so the localization
        /// handler is in place before the host raises that event.
        /// </summary>
        public AddinModule()
        {
            this.AddinInitialize += AddinModule_AddinInitialize;
            this.InitializeComponent();

            // Resource manager for GeneralResources. Every message and caption lookup through
            // GlobalVariables.TranslationBuffer depends on this assignment, so it has to happen
            // before any handler shows a message.
            GlobalVariables.TranslationBuffer = new System.ComponentModel.ComponentResourceManager(typeof(GeneralResources));
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Add-in Express automatic VS .NET project structure support
        /// !!! DO NOT MODIFY OR REMOVE !!!
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
            this.ribbonSyvato = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnChkSyncSyvato = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.imgLstSyvato = new System.Windows.Forms.ImageList(this.components);
            this.adxRabTaskSyvato = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup3 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRbnChkSyncTaskSyvato = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.adxSyvatoFormsManager = new AddinExpress.OL.ADXOlFormsManager(this.components);
            this.adxOlFormsCollectionForNavigation = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxOlFormsCollectionForDelegates = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
            this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxOlInspectorCmdBarTask = new AddinExpress.MSO.ADXOlInspectorCommandBar(this.components);
            this.adxCommandBarAdvancedControl1 = new AddinExpress.MSO.ADXCommandBarAdvancedControl(this.components);
            this.chkBoxTaskSync = new System.Windows.Forms.CheckBox();
            this.adxOlInspectorCmdBarAppoinment = new AddinExpress.MSO.ADXOlInspectorCommandBar(this.components);
            this.adxCommandBarAdvancedControl2 = new AddinExpress.MSO.ADXCommandBarAdvancedControl(this.components);
            this.chkBoxAppoinmentSync = new System.Windows.Forms.CheckBox();
            this.adxRibbonContactSyncTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonContactGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxChkSyncContact = new AddinExpress.MSO.ADXRibbonCheckBox(this.components);
            this.chkContactSynchToSyvato = new System.Windows.Forms.CheckBox();
            this.adxSyvatoSyncContacts = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxOutlookControlAdapter1 = new AddinExpress.ToolbarControls.ADXOutlookControlAdapter(this.components);
            this.adxOlInspectorCommandBarContacts = new AddinExpress.MSO.ADXOlInspectorCommandBar(this.components);
            this.adxCommandBarAdvancedControl3 = new AddinExpress.MSO.ADXCommandBarAdvancedControl(this.components);
            this.adxOlExpCmdBarSync = new AddinExpress.MSO.ADXOlExplorerCommandBar(this.components);
            this.adxCmdBarPopupSyncAll = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.adxCmdBtnAll = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCmdBtnSyncCalendar = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCmdBtnSyncTask = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCmdBtnSyncContact = new AddinExpress.MSO.ADXCommandBarButton(this.components);
            this.adxCommandBarControl1 = new AddinExpress.MSO.ADXCommandBarControl(this.components);
            this.adxOlExpCmdBarRegistry = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.securityManager1 = new AddinExpress.Outlook.SecurityManager();
            this.ribbonTabMail = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonMenu1 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonButton1 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton2 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton3 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton4 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonMenu2 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.ribbonTabTasks = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup4 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonMenu3 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonButton5 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton6 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton7 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton8 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ribbonTabContacts = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup5 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonMenu5 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonButton9 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton10 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton11 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton12 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.ribbonTabCalendar = new AddinExpress.MSO.ADXRibbonTab(this.components);
            this.adxRibbonGroup6 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
            this.adxRibbonMenu7 = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            this.adxRibbonButton13 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton14 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton15 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.adxRibbonButton16 = new AddinExpress.MSO.ADXRibbonButton(this.components);
            this.contextMenuMail = new AddinExpress.MSO.ADXContextMenu(this.components);
            this.contextMenuSectionEmailRegister = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
            this.contextMenuMailRibbon = new AddinExpress.MSO.ADXRibbonContextMenu(this.components);
            this.contextMenuSectionEmailRegisterRibbon = new AddinExpress.MSO.ADXRibbonMenu(this.components);
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.NewInspector += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_NewInspector);
            this.adxOutlookEvents.InspectorActivate += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_InspectorActivate);
            this.adxOutlookEvents.ExplorerClose += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerClose);
            this.adxOutlookEvents.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerSelectionChange);
            this.adxOutlookEvents.CommandBarsUpdate += new System.EventHandler(this.adxOutlookEvents_CommandBarsUpdate);
            // 
            // ribbonSyvato
            // 
            this.ribbonSyvato.Controls.Add(this.adxRibbonGroup1);
            this.ribbonSyvato.Id = "adxRibbonTab_8acdb926365c4288b560a6a3c0a89ca2";
            this.ribbonSyvato.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            // 
            // adxRibbonGroup1
            // 
            this.adxRibbonGroup1.Controls.Add(this.adxRbnChkSyncSyvato);
            this.adxRibbonGroup1.Id = "adxRibbonGroup_86fcec275d4d4b21b56f2c02d8334a2d";
            this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            // 
            // adxRbnChkSyncSyvato
            // 
            this.adxRbnChkSyncSyvato.Id = "adxRibbonCheckBox_33b2025dbbe94b4882bf979254f1062e";
            this.adxRbnChkSyncSyvato.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookAppointment;
            this.adxRbnChkSyncSyvato.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRbnChkSyncSyvato_OnClick);
            // 
            // imgLstSyvato
            // 
            this.imgLstSyvato.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstSyvato.ImageStream")));
            this.imgLstSyvato.TransparentColor = System.Drawing.Color.Transparent;
            this.imgLstSyvato.Images.SetKeyName(0, "default.ico");
            // 
            // adxRabTaskSyvato
            // 
            this.adxRabTaskSyvato.Controls.Add(this.adxRibbonGroup3);
            this.adxRabTaskSyvato.Id = "adxRibbonTab_8acdb926365c4288b560a6a3c0a89ca2";
            this.adxRabTaskSyvato.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            // 
            // adxRibbonGroup3
            // 
            this.adxRibbonGroup3.Controls.Add(this.adxRbnChkSyncTaskSyvato);
            this.adxRibbonGroup3.Id = "adxRibbonGroup_86fcec275d4d4b21b56f2c02d8334a2d";
            this.adxRibbonGroup3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            // 
            // adxRbnChkSyncTaskSyvato
            // 
            this.adxRbnChkSyncTaskSyvato.Id = "adxRibbonCheckBox_33b2025dbbe94b4882bf979254f1062e";
            this.adxRbnChkSyncTaskSyvato.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookTask;
            this.adxRbnChkSyncTaskSyvato.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRbnChkSyncTaskSyvato_OnClick);
            // 
            // adxSyvatoFormsManager
            //             
            this.adxSyvatoFormsManager.Items.Add(this.adxOlFormsCollectionForNavigation);
            this.adxSyvatoFormsManager.Items.Add(this.adxOlFormsCollectionForDelegates);
            this.adxSyvatoFormsManager.SetOwner(this);
            // 
            // adxOlFormsCollectionForNavigation
            // 
            this.adxOlFormsCollectionForNavigation.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olTaskItem;
            this.adxOlFormsCollectionForNavigation.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.ADXOlLayoutOutlookToDoBar;
            this.adxOlFormsCollectionForNavigation.FormClassName = "Syvato.Client.Outlook.Forms.NavigationForm";
            // 
            // adxOlFormsCollectionForDelegates
            // 
            this.adxOlFormsCollectionForDelegates.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olTaskItem;            
            this.adxOlFormsCollectionForDelegates.FormClassName = "Syvato.Client.Outlook.Forms.TasksForm";
            // 
            // adxCommandBarPopup1
            // 
            this.adxCommandBarPopup1.ControlTag = "700569cb-6133-48ca-b2bb-66e3b311a285";
            this.adxCommandBarPopup1.Temporary = true;
            this.adxCommandBarPopup1.UpdateCounter = 1;
            // 
            // adxOlInspectorCmdBarTask
            // 
            resources.ApplyResources(this.adxOlInspectorCmdBarTask, "adxOlInspectorCmdBarTask");
            this.adxOlInspectorCmdBarTask.CommandBarTag = "d5fda0e8-bcef-42cb-9522-44460ee8ba9a";
            this.adxOlInspectorCmdBarTask.Controls.Add(this.adxCommandBarAdvancedControl1);
            this.adxOlInspectorCmdBarTask.ItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
            AddinExpress.MSO.ADXOlInspectorItemTypes.olTask));            
            this.adxOlInspectorCmdBarTask.Temporary = true;
            this.adxOlInspectorCmdBarTask.UpdateCounter = 21;
            // 
            // adxCommandBarAdvancedControl1
            // 
            this.adxCommandBarAdvancedControl1.Control = this.chkBoxTaskSync;
            this.adxCommandBarAdvancedControl1.ControlTag = "166574da-e5aa-4928-9996-2074bed7284f";
            this.adxCommandBarAdvancedControl1.OlInspectorItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
            AddinExpress.MSO.ADXOlInspectorItemTypes.olTask)); 
            this.adxCommandBarAdvancedControl1.Temporary = true;
            this.adxCommandBarAdvancedControl1.UpdateCounter = 4;
            // 
            // chkBoxTaskSync
            // 
            resources.ApplyResources(this.chkBoxTaskSync, "chkBoxTaskSync");
            this.chkBoxTaskSync.Name = "chkBoxTaskSync";
            this.chkBoxTaskSync.UseVisualStyleBackColor = true;
            this.chkBoxTaskSync.CheckedChanged += new System.EventHandler(this.chkBoxTaskSync_CheckedChanged);
            // 
            // adxOlInspectorCmdBarAppoinment
            // 
            resources.ApplyResources(this.adxOlInspectorCmdBarAppoinment, "adxOlInspectorCmdBarAppoinment");
            this.adxOlInspectorCmdBarAppoinment.CommandBarTag = "52139ea1-9167-4891-aa8a-af9afc156f33";
            this.adxOlInspectorCmdBarAppoinment.Controls.Add(this.adxCommandBarAdvancedControl2);
            this.adxOlInspectorCmdBarAppoinment.ItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
             AddinExpress.MSO.ADXOlInspectorItemTypes.olAppointment));            
            this.adxOlInspectorCmdBarAppoinment.Temporary = true;
            this.adxOlInspectorCmdBarAppoinment.UpdateCounter = 21;
            // 
            // adxCommandBarAdvancedControl2
            // 
            this.adxCommandBarAdvancedControl2.Control = this.chkBoxAppoinmentSync;
            this.adxCommandBarAdvancedControl2.ControlTag = "71c2f207-4e1b-4ede-be34-f2ada77539ce";
            this.adxCommandBarAdvancedControl2.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(
            AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem));            
            this.adxCommandBarAdvancedControl2.OlInspectorItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
            AddinExpress.MSO.ADXOlInspectorItemTypes.olAppointment));
            this.adxCommandBarAdvancedControl2.Temporary = true;
            this.adxCommandBarAdvancedControl2.UpdateCounter = 5;
            // 
            // chkBoxAppoinmentSync
            // 
            resources.ApplyResources(this.chkBoxAppoinmentSync, "chkBoxAppoinmentSync");
            this.chkBoxAppoinmentSync.Name = "chkBoxAppoinmentSync";
            this.chkBoxAppoinmentSync.UseVisualStyleBackColor = true;
            this.chkBoxAppoinmentSync.CheckedChanged += new System.EventHandler(this.chkBoxAppoinmentSync_CheckedChanged);
            // 
            // adxRibbonContactSyncTab
            // 
            this.adxRibbonContactSyncTab.Controls.Add(this.adxRibbonContactGroup);
            this.adxRibbonContactSyncTab.Id = "adxRibbonTab_77339c0e8a7b4ec39ed5842f90c849f7";
            this.adxRibbonContactSyncTab.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            // 
            // adxRibbonContactGroup
            // 
            this.adxRibbonContactGroup.Controls.Add(this.adxChkSyncContact);
            resources.ApplyResources(this.adxRibbonContactGroup, "adxRibbonContactGroup");
            this.adxRibbonContactGroup.Id = "adxRibbonGroup_bd9f6413a0014c1eae0d9d80e4ae6e5c";
            this.adxRibbonContactGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonContactGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            // 
            // adxChkSyncContact
            // 
            this.adxChkSyncContact.Id = "adxRibbonCheckBox_e91d10efac824c659209bed3b572a38d";
            this.adxChkSyncContact.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookContact;
            this.adxChkSyncContact.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxChkSyncContact_OnClick);
            // 
            // chkContactSynchToSyvato
            // 
            resources.ApplyResources(this.chkContactSynchToSyvato, "chkContactSynchToSyvato");
            this.chkContactSynchToSyvato.Name = "chkContactSynchToSyvato";
            this.chkContactSynchToSyvato.CheckedChanged += new System.EventHandler(this.chkContactSynchToSyvato_CheckedChanged);
            // 
            // adxSyvatoSyncContacts
            // 
            this.adxSyvatoSyncContacts.ControlTag = "1bb3b314-8899-442d-ad1c-ade761dd6a99";
            this.adxSyvatoSyncContacts.ImageTransparentColor = System.Drawing.Color.Transparent;            
            // 
            // adxOlInspectorCommandBarContacts
            // 
            resources.ApplyResources(this.adxOlInspectorCommandBarContacts, "adxOlInspectorCommandBarContacts");
            this.adxOlInspectorCommandBarContacts.CommandBarTag = "796a9943-4760-44ab-babb-f30bdb9319d3";
            this.adxOlInspectorCommandBarContacts.Controls.Add(this.adxCommandBarAdvancedControl3);
            this.adxOlInspectorCommandBarContacts.ItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
            AddinExpress.MSO.ADXOlInspectorItemTypes.olContact));           
            this.adxOlInspectorCommandBarContacts.Temporary = true;
            this.adxOlInspectorCommandBarContacts.UpdateCounter = 19;
            // 
            // adxCommandBarAdvancedControl3
            // 
            this.adxCommandBarAdvancedControl3.Control = this.chkContactSynchToSyvato;
            this.adxCommandBarAdvancedControl3.ControlTag = "6e0dbaa3-4d20-4256-a461-1a415d069154";
            this.adxCommandBarAdvancedControl3.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(
            AddinExpress.MSO.ADXOlExplorerItemTypes.olContactItem));            
            this.adxCommandBarAdvancedControl3.OlInspectorItemTypes = ((AddinExpress.MSO.ADXOlInspectorItemTypes)(
            AddinExpress.MSO.ADXOlInspectorItemTypes.olContact));
            this.adxCommandBarAdvancedControl3.Temporary = true;
            this.adxCommandBarAdvancedControl3.UpdateCounter = 5;
            // 
            // adxOlExpCmdBarSync
            // 
            resources.ApplyResources(this.adxOlExpCmdBarSync, "adxOlExpCmdBarSync");
            this.adxOlExpCmdBarSync.CommandBarTag = "1941f5b4-bf80-466d-861a-dc26aa2ffd2c";
            this.adxOlExpCmdBarSync.Controls.Add(this.adxCmdBarPopupSyncAll);
            this.adxOlExpCmdBarSync.Controls.Add(this.adxCommandBarControl1);
            this.adxOlExpCmdBarSync.Controls.Add(this.adxOlExpCmdBarRegistry);
            this.adxOlExpCmdBarSync.ItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(
            AddinExpress.MSO.ADXOlExplorerItemTypes.olMailItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olContactItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olTaskItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olJournalItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olNoteItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olPostItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olDistributionListItem));
            this.adxOlExpCmdBarSync.Protection = AddinExpress.MSO.ADXMsoBarProtection.adxMsoBarNoChangeVisible;
            this.adxOlExpCmdBarSync.Temporary = true;
            this.adxOlExpCmdBarSync.UpdateCounter = 22;
            // 
            // adxCmdBarPopupSyncAll
            // 
            this.adxCmdBarPopupSyncAll.Controls.Add(this.adxCmdBtnAll);
            this.adxCmdBarPopupSyncAll.Controls.Add(this.adxCmdBtnSyncCalendar);
            this.adxCmdBarPopupSyncAll.Controls.Add(this.adxCmdBtnSyncTask);
            this.adxCmdBarPopupSyncAll.Controls.Add(this.adxCmdBtnSyncContact);
            this.adxCmdBarPopupSyncAll.ControlTag = "805bc51a-191f-42cc-beaa-564580b28918";
            this.adxCmdBarPopupSyncAll.OlExplorerItemTypes = ((AddinExpress.MSO.ADXOlExplorerItemTypes)(
            AddinExpress.MSO.ADXOlExplorerItemTypes.olMailItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olAppointmentItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olContactItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olTaskItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olJournalItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olNoteItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olPostItem |
            AddinExpress.MSO.ADXOlExplorerItemTypes.olDistributionListItem));            
            this.adxCmdBarPopupSyncAll.Temporary = true;
            this.adxCmdBarPopupSyncAll.UpdateCounter = 4;
            this.adxCmdBarPopupSyncAll.Width = 10;
            // 
            // adxCmdBtnAll
            // 
            this.adxCmdBtnAll.ControlTag = "fd2dbeca-a3a6-4176-a961-c6c921ad7321";
            this.adxCmdBtnAll.Image = 0;
            this.adxCmdBtnAll.ImageList = this.imgLstSyvato;
            this.adxCmdBtnAll.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBtnAll.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBtnAll.Temporary = true;
            this.adxCmdBtnAll.UpdateCounter = 7;            
            this.adxCmdBtnAll.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCmdBtnAll_Click);
            // 
            // adxCmdBtnSyncCalendar
            // 
            this.adxCmdBtnSyncCalendar.ControlTag = "0edd9031-f116-4dbc-a1d0-de1cfe228db7";
            this.adxCmdBtnSyncCalendar.Image = 0;
            this.adxCmdBtnSyncCalendar.ImageList = this.imgLstSyvato;
            this.adxCmdBtnSyncCalendar.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBtnSyncCalendar.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBtnSyncCalendar.Temporary = true;
            this.adxCmdBtnSyncCalendar.UpdateCounter = 8;            
            this.adxCmdBtnSyncCalendar.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.SyncCalendar_Click);
            // 
            // adxCmdBtnSyncTask
            // 
            this.adxCmdBtnSyncTask.ControlTag = "b3bd680e-254e-4af7-a817-9b74c0db545e";
            this.adxCmdBtnSyncTask.Image = 0;
            this.adxCmdBtnSyncTask.ImageList = this.imgLstSyvato;
            this.adxCmdBtnSyncTask.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBtnSyncTask.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBtnSyncTask.Temporary = true;
            this.adxCmdBtnSyncTask.UpdateCounter = 7;
            this.adxCmdBtnSyncTask.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.SyncTasks_Click);
            // 
            // adxCmdBtnSyncContact
            // 
            this.adxCmdBtnSyncContact.ControlTag = "638c77dc-e1a8-4ea1-a70d-e493a128deee";
            this.adxCmdBtnSyncContact.Image = 0;
            this.adxCmdBtnSyncContact.ImageList = this.imgLstSyvato;
            this.adxCmdBtnSyncContact.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBtnSyncContact.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBtnSyncContact.Temporary = true;
            this.adxCmdBtnSyncContact.UpdateCounter = 7;            
            this.adxCmdBtnSyncContact.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.SyncContacts_Click);
            // 
            // adxCommandBarControl1
            // 
            resources.ApplyResources(this.adxCommandBarControl1, "adxCommandBarControl1");
            this.adxCommandBarControl1.ControlTag = "b16314aa-64bf-4db8-8279-a1b87cc2d461";
            this.adxCommandBarControl1.Enabled = false;
            this.adxCommandBarControl1.Temporary = true;
            this.adxCommandBarControl1.UpdateCounter = 3;
            this.adxCommandBarControl1.Width = 10;
            // 
            // adxOlExpCmdBarRegistry
            // 
            this.adxOlExpCmdBarRegistry.ControlTag = "55b998dc-e117-4976-a84c-8b748a5b01ea";
            this.adxOlExpCmdBarRegistry.OlItemTypeAction = AddinExpress.MSO.ADXOLItemTypeAction.ADXOLItemTypeValidate;
            this.adxOlExpCmdBarRegistry.Temporary = true;
            this.adxOlExpCmdBarRegistry.UpdateCounter = 3;            
            // 
            // ribbonTabMail
            // 
            resources.ApplyResources(this.ribbonTabMail, "ribbonTabMail");
            this.ribbonTabMail.Controls.Add(this.adxRibbonGroup2);
            this.ribbonTabMail.Id = "adxRibbonTab_0f5a9c68a9b047418de1ac5c9e434b37";
            this.ribbonTabMail.IdMso = "TabMail";
            this.ribbonTabMail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup2
            // 
            resources.ApplyResources(this.adxRibbonGroup2, "adxRibbonGroup2");
            this.adxRibbonGroup2.Controls.Add(this.adxRibbonMenu1);
            this.adxRibbonGroup2.Controls.Add(this.adxRibbonMenu2);
            this.adxRibbonGroup2.Id = "adxRibbonGroup_2aa61a03473940d1bfa5a1c7d35fd305";
            this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenu1
            // 
            resources.ApplyResources(this.adxRibbonMenu1, "adxRibbonMenu1");
            this.adxRibbonMenu1.Controls.Add(this.adxRibbonButton1);
            this.adxRibbonMenu1.Controls.Add(this.adxRibbonButton2);
            this.adxRibbonMenu1.Controls.Add(this.adxRibbonButton3);
            this.adxRibbonMenu1.Controls.Add(this.adxRibbonButton4);
            this.adxRibbonMenu1.Id = "adxRibbonMenu_21c6a4a946c04f738b22d5566799e51c";
            this.adxRibbonMenu1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonButton1
            // 
            resources.ApplyResources(this.adxRibbonButton1, "adxRibbonButton1");
            this.adxRibbonButton1.Id = "adxRibbonButton_e55a462cf6da4ff7963d02a77b4a1559";
            this.adxRibbonButton1.Image = 0;
            this.adxRibbonButton1.ImageList = this.imgLstSyvato;
            this.adxRibbonButton1.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton1.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncAll);
            // 
            // adxRibbonButton2
            // 
            resources.ApplyResources(this.adxRibbonButton2, "adxRibbonButton2");
            this.adxRibbonButton2.Id = "adxRibbonButton_ca8e2f4c52ca43908301d34e6c1a5d94";
            this.adxRibbonButton2.Image = 0;
            this.adxRibbonButton2.ImageList = this.imgLstSyvato;
            this.adxRibbonButton2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton2.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncCalendar);
            // 
            // adxRibbonButton3
            // 
            resources.ApplyResources(this.adxRibbonButton3, "adxRibbonButton3");
            this.adxRibbonButton3.Id = "adxRibbonButton_db942dc562fc451282b33b7a35189091";
            this.adxRibbonButton3.Image = 0;
            this.adxRibbonButton3.ImageList = this.imgLstSyvato;
            this.adxRibbonButton3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton3.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncTasks);
            // 
            // adxRibbonButton4
            // 
            resources.ApplyResources(this.adxRibbonButton4, "adxRibbonButton4");
            this.adxRibbonButton4.Id = "adxRibbonButton_e458912b0e6a421b921b2645c5e8e74f";
            this.adxRibbonButton4.Image = 0;
            this.adxRibbonButton4.ImageList = this.imgLstSyvato;
            this.adxRibbonButton4.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton4.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton4.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncContacts);
            // 
            // adxRibbonMenu2
            // 
            resources.ApplyResources(this.adxRibbonMenu2, "adxRibbonMenu2");
            this.adxRibbonMenu2.Dynamic = true;
            this.adxRibbonMenu2.Id = "adxRibbonMenu_81a4dfcb6acf41338c9cc7f6a773ea801";
            this.adxRibbonMenu2.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonMenu2.OnCreate += new AddinExpress.MSO.ADXRibbonCreateMenu_EventHandler(emailRegRibbonMenu_OnCreate);
            // 
            // ribbonTabTasks
            // 
            resources.ApplyResources(this.ribbonTabTasks, "ribbonTabTasks");
            this.ribbonTabTasks.Controls.Add(this.adxRibbonGroup4);
            this.ribbonTabTasks.Id = "adxRibbonTab_0f5a9c68a9b047418de1ac5c9e434b371";
            this.ribbonTabTasks.IdMso = "TabTasks";
            this.ribbonTabTasks.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup4
            // 
            resources.ApplyResources(this.adxRibbonGroup4, "adxRibbonGroup4");
            this.adxRibbonGroup4.Controls.Add(this.adxRibbonMenu3);
            this.adxRibbonGroup4.Id = "adxRibbonGroup_2aa61a03473940d1bfa5a1c7d35fd3051";
            this.adxRibbonGroup4.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup4.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenu3
            // 
            resources.ApplyResources(this.adxRibbonMenu3, "adxRibbonMenu3");
            this.adxRibbonMenu3.Controls.Add(this.adxRibbonButton5);
            this.adxRibbonMenu3.Controls.Add(this.adxRibbonButton6);
            this.adxRibbonMenu3.Controls.Add(this.adxRibbonButton7);
            this.adxRibbonMenu3.Controls.Add(this.adxRibbonButton8);
            this.adxRibbonMenu3.Id = "adxRibbonMenu_21c6a4a946c04f738b22d5566799e51c1";
            this.adxRibbonMenu3.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonButton5
            // 
            resources.ApplyResources(this.adxRibbonButton5, "adxRibbonButton5");
            this.adxRibbonButton5.Id = "adxRibbonButton_e55a462cf6da4ff7963d02a77b4a15591";
            this.adxRibbonButton5.Image = 0;
            this.adxRibbonButton5.ImageList = this.imgLstSyvato;
            this.adxRibbonButton5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton5.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton5.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncAll);
            // 
            // adxRibbonButton6
            // 
            resources.ApplyResources(this.adxRibbonButton6, "adxRibbonButton6");
            this.adxRibbonButton6.Id = "adxRibbonButton_ca8e2f4c52ca43908301d34e6c1a5d941";
            this.adxRibbonButton6.Image = 0;
            this.adxRibbonButton6.ImageList = this.imgLstSyvato;
            this.adxRibbonButton6.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton6.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton6.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncCalendar);
            // 
            // adxRibbonButton7
            // 
            resources.ApplyResources(this.adxRibbonButton7, "adxRibbonButton7");
            this.adxRibbonButton7.Id = "adxRibbonButton_db942dc562fc451282b33b7a351890911";
            this.adxRibbonButton7.Image = 0;
            this.adxRibbonButton7.ImageList = this.imgLstSyvato;
            this.adxRibbonButton7.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton7.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton7.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncTasks);
            // 
            // adxRibbonButton8
            // 
            resources.ApplyResources(this.adxRibbonButton8, "adxRibbonButton8");
            this.adxRibbonButton8.Id = "adxRibbonButton_e458912b0e6a421b921b2645c5e8e74f1";
            this.adxRibbonButton8.Image = 0;
            this.adxRibbonButton8.ImageList = this.imgLstSyvato;
            this.adxRibbonButton8.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton8.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton8.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncContacts);            
            // 
            // ribbonTabContacts
            // 
            resources.ApplyResources(this.ribbonTabContacts, "ribbonTabContacts");
            this.ribbonTabContacts.Controls.Add(this.adxRibbonGroup5);
            this.ribbonTabContacts.Id = "adxRibbonTab_0f5a9c68a9b047418de1ac5c9e434b372";
            this.ribbonTabContacts.IdMso = "TabContacts";
            this.ribbonTabContacts.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup5
            // 
            resources.ApplyResources(this.adxRibbonGroup5, "adxRibbonGroup5");
            this.adxRibbonGroup5.Controls.Add(this.adxRibbonMenu5);
            this.adxRibbonGroup5.Id = "adxRibbonGroup_2aa61a03473940d1bfa5a1c7d35fd3052";
            this.adxRibbonGroup5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup5.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenu5
            // 
            resources.ApplyResources(this.adxRibbonMenu5, "adxRibbonMenu5");
            this.adxRibbonMenu5.Controls.Add(this.adxRibbonButton9);
            this.adxRibbonMenu5.Controls.Add(this.adxRibbonButton10);
            this.adxRibbonMenu5.Controls.Add(this.adxRibbonButton11);
            this.adxRibbonMenu5.Controls.Add(this.adxRibbonButton12);
            this.adxRibbonMenu5.Id = "adxRibbonMenu_21c6a4a946c04f738b22d5566799e51c2";
            this.adxRibbonMenu5.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu5.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonButton9
            // 
            resources.ApplyResources(this.adxRibbonButton9, "adxRibbonButton9");
            this.adxRibbonButton9.Id = "adxRibbonButton_e55a462cf6da4ff7963d02a77b4a15592";
            this.adxRibbonButton9.Image = 0;
            this.adxRibbonButton9.ImageList = this.imgLstSyvato;
            this.adxRibbonButton9.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton9.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton9.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncAll);
            // 
            // adxRibbonButton10
            // 
            resources.ApplyResources(this.adxRibbonButton10, "adxRibbonButton10");
            this.adxRibbonButton10.Id = "adxRibbonButton_ca8e2f4c52ca43908301d34e6c1a5d942";
            this.adxRibbonButton10.Image = 0;
            this.adxRibbonButton10.ImageList = this.imgLstSyvato;
            this.adxRibbonButton10.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton10.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton10.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncCalendar);
            // 
            // adxRibbonButton11
            // 
            resources.ApplyResources(this.adxRibbonButton11, "adxRibbonButton11");
            this.adxRibbonButton11.Id = "adxRibbonButton_db942dc562fc451282b33b7a351890912";
            this.adxRibbonButton11.Image = 0;
            this.adxRibbonButton11.ImageList = this.imgLstSyvato;
            this.adxRibbonButton11.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton11.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton11.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncTasks);
            // 
            // adxRibbonButton12
            // 
            resources.ApplyResources(this.adxRibbonButton12, "adxRibbonButton12");
            this.adxRibbonButton12.Id = "adxRibbonButton_e458912b0e6a421b921b2645c5e8e74f2";
            this.adxRibbonButton12.Image = 0;
            this.adxRibbonButton12.ImageList = this.imgLstSyvato;
            this.adxRibbonButton12.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton12.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton12.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncContacts);
            // 
            // ribbonTabCalendar
            // 
            resources.ApplyResources(this.ribbonTabCalendar, "ribbonTabCalendar");
            this.ribbonTabCalendar.Controls.Add(this.adxRibbonGroup6);
            this.ribbonTabCalendar.Id = "adxRibbonTab_0f5a9c68a9b047418de1ac5c9e434b373";
            this.ribbonTabCalendar.IdMso = "TabCalendar";
            this.ribbonTabCalendar.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonGroup6
            // 
            resources.ApplyResources(this.adxRibbonGroup6, "adxRibbonGroup6");
            this.adxRibbonGroup6.Controls.Add(this.adxRibbonMenu7);
            this.adxRibbonGroup6.Id = "adxRibbonGroup_2aa61a03473940d1bfa5a1c7d35fd3053";
            this.adxRibbonGroup6.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonGroup6.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonMenu7
            // 
            resources.ApplyResources(this.adxRibbonMenu7, "adxRibbonMenu7");
            this.adxRibbonMenu7.Controls.Add(this.adxRibbonButton13);
            this.adxRibbonMenu7.Controls.Add(this.adxRibbonButton14);
            this.adxRibbonMenu7.Controls.Add(this.adxRibbonButton15);
            this.adxRibbonMenu7.Controls.Add(this.adxRibbonButton16);
            this.adxRibbonMenu7.Id = "adxRibbonMenu_21c6a4a946c04f738b22d5566799e51c3";
            this.adxRibbonMenu7.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonMenu7.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibbonButton13
            // 
            resources.ApplyResources(this.adxRibbonButton13, "adxRibbonButton13");
            this.adxRibbonButton13.Id = "adxRibbonButton_e55a462cf6da4ff7963d02a77b4a15593";
            this.adxRibbonButton13.Image = 0;
            this.adxRibbonButton13.ImageList = this.imgLstSyvato;
            this.adxRibbonButton13.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton13.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton13.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncAll);
            // 
            // adxRibbonButton14
            // 
            resources.ApplyResources(this.adxRibbonButton14, "adxRibbonButton14");
            this.adxRibbonButton14.Id = "adxRibbonButton_ca8e2f4c52ca43908301d34e6c1a5d943";
            this.adxRibbonButton14.Image = 0;
            this.adxRibbonButton14.ImageList = this.imgLstSyvato;
            this.adxRibbonButton14.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton14.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton14.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncCalendar);
            // 
            // adxRibbonButton15
            // 
            resources.ApplyResources(this.adxRibbonButton15, "adxRibbonButton15");
            this.adxRibbonButton15.Id = "adxRibbonButton_db942dc562fc451282b33b7a351890913";
            this.adxRibbonButton15.Image = 0;
            this.adxRibbonButton15.ImageList = this.imgLstSyvato;
            this.adxRibbonButton15.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton15.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton15.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncTasks);
            // 
            // adxRibbonButton16
            // 
            resources.ApplyResources(this.adxRibbonButton16, "adxRibbonButton16");
            this.adxRibbonButton16.Id = "adxRibbonButton_e458912b0e6a421b921b2645c5e8e74f3";
            this.adxRibbonButton16.Image = 0;
            this.adxRibbonButton16.ImageList = this.imgLstSyvato;
            this.adxRibbonButton16.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibbonButton16.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
            this.adxRibbonButton16.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.RibbonButton_SyncContacts);            
            // 
            // contextMenuMail
            // 
            resources.ApplyResources(this.contextMenuMail, "contextMenuMail");
            this.contextMenuMail.CommandBarTag = "d2fe5450-22af-4044-8f84-e57433118fad";
            this.contextMenuMail.Controls.Add(this.contextMenuSectionEmailRegister);
            this.contextMenuMail.SupportedApp = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.contextMenuMail.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.contextMenuMail.Temporary = true;
            this.contextMenuMail.UpdateCounter = 10;            
            // 
            // contextMenuSectionEmailRegister
            // 
            this.contextMenuSectionEmailRegister.BeginGroup = true;
            resources.ApplyResources(this.contextMenuSectionEmailRegister, "contextMenuSectionEmailRegister");
            this.contextMenuSectionEmailRegister.ControlTag = "0c858b80-bb91-414f-a2cf-2f7b531dd690";
            this.contextMenuSectionEmailRegister.Temporary = true;
            this.contextMenuSectionEmailRegister.UpdateCounter = 4;
            // 
            // contextMenuMailRibbon
            // 
            this.contextMenuMailRibbon.ContextMenuNames.AddRange(new string[] {
            "Outlook.Explorer.ContextMenuMailItem"});
            this.contextMenuMailRibbon.Controls.Add(this.contextMenuSectionEmailRegisterRibbon);
            this.contextMenuMailRibbon.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead
            | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            // 
            // contextMenuSectionEmailRegisterRibbon
            // 
            resources.ApplyResources(this.contextMenuSectionEmailRegisterRibbon, "contextMenuSectionEmailRegisterRibbon");
            this.contextMenuSectionEmailRegisterRibbon.Dynamic = true;
            this.contextMenuSectionEmailRegisterRibbon.Id = "adxRibbonMenu_3ea0bdc19bcc477da8788f9a8f1670d4";
            this.contextMenuSectionEmailRegisterRibbon.Image = 0;
            this.contextMenuSectionEmailRegisterRibbon.ImageList = this.imgLstSyvato;
            this.contextMenuSectionEmailRegisterRibbon.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.contextMenuSectionEmailRegisterRibbon.Ribbons = ((AddinExpress.MSO.ADXRibbons)((AddinExpress.MSO.ADXRibbons.msrOutlookMailRead
            | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose
            | AddinExpress.MSO.ADXRibbons.msrOutlookExplorer)));
            this.contextMenuSectionEmailRegisterRibbon.OnCreate += new AddinExpress.MSO.ADXRibbonCreateMenu_EventHandler(this.ContextMenuSectionEmailRegisterRibbon_OnCreate);
            // 
            // AddinModule
            // 
            resources.ApplyResources(this, "$this");
            this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
            this.AddinStartupComplete += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.AddinBeginShutdown += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinBeginShutdown);

        }
        #endregion

        /// <summary>
        /// Use the ADXModuleContainer component to add Add-in Express components to your VS .NET generated add-in projects
        /// !!! DO NOT REMOVE OR MODIFY THIS METHOD !!!
        /// </summary>
        /// <returns>System.ComponentModel.IContainer</returns>        
        public override System.ComponentModel.IContainer GetContainer()
        {
            // Lazily creates the container so that callers never receive null.
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        #region Add-in Express automatic code

        // Required by Add-in Express - do not modify
        // the methods within this region


        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void AddinRegister(System.Type t)
        {
            // COM registration hook. Registration of the add-in with the host is delegated
            // entirely to Add-in Express.
            AddinExpress.MSO.ADXAddinModule.ADXRegister(t);
        }

        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void AddinUnregister(System.Type t)
        {
            // COM unregistration hook, again delegated entirely to Add-in Express.
            AddinExpress.MSO.ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            // Only forwards to the base class and adds no cleanup of its own.
            base.UninstallControls();
        }


        #endregion

        #region Events

        /// <summary>
        /// Runs after the host has finished loading. Profile buttons are built first, which also
        /// loads the profile cache, then folder events are connected, and the connector receives
        /// its references last.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            // This is the first read of EmailRegistrationProfileList, so it triggers the service
            // call that fills the profile cache and the DataSet.
            AddProfilesToRegisterEmail();
            // Starts listening to the default tasks, calendar and contacts folders.
            AddUpdateEvents();

            // When the host major version is 14 or higher, the classic explorer popups for
            // synchronization and registration are hidden, and the ribbon menus built in
            // InitializeComponent remain as the entry points for the same commands.
            if (HostMajorVersion >= 14/*2010*/)
            {
                adxCmdBarPopupSyncAll.Visible = false;
                adxOlExpCmdBarRegistry.Visible = false;
            }
           

            // The OutlookConnector singleton receives the delegates forms collection item and the
            // application object for use by other code.
            OutlookConnector connector = OutlookConnector.GetInstance();
            connector.FormCollectionItem = this.adxOlFormsCollectionForDelegates;
            connector.OutlookApplication = this.OutlookApp;
        }

        /// <summary>
        /// Disposes each event sink that was created. A sink left null because startup never
        /// completed is skipped.
        /// </summary>
        private void AddinModule_AddinBeginShutdown(object sender, System.EventArgs e)
        {
            if (calendarEvents != null)
            {
                calendarEvents.Dispose();
            }
            if (taskEvents != null)
            {
                taskEvents.Dispose();
            }
            if (contactsEvents != null)
            {
                contactsEvents.Dispose();
            }
        }

        /// <summary>
        /// Settings are loaded first because the UI culture is taken from
        /// GlobalVariables.UiLanguage. The culture must be set before the resource manager applies
        /// captions, otherwise the default-language strings would be used.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, System.EventArgs e)
        {
            GlobalVariables.LoadSettingsFromRegistry();            

            // Changes the culture of the current thread, which is the culture ApplyResources reads
            // when it picks localized resources below.
            System.Threading.Thread.CurrentThread.CurrentUICulture = Syvato.Client.Outlook.GlobalVariables.UiLanguage;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));            

            // Reapplies localized captions to the ribbon, command bar and checkbox controls that
            // InitializeComponent had already configured under the earlier culture.
            resources.ApplyResources(this.adxRbnChkSyncSyvato, "adxRbnChkSyncSyvato");
            resources.ApplyResources(this.ribbonSyvato, "ribbonSyvato");
            resources.ApplyResources(this.adxRibbonGroup1, "adxRibbonGroup1");
            resources.ApplyResources(this.adxRabTaskSyvato, "adxRabTaskSyvato");
            resources.ApplyResources(this.adxRibbonGroup3, "adxRibbonGroup3");
            resources.ApplyResources(this.adxRbnChkSyncTaskSyvato, "adxRbnChkSyncTaskSyvato");
            resources.ApplyResources(this.adxChkSyncContact, "adxChkSyncContact");
            resources.ApplyResources(this.adxRibbonContactSyncTab, "adxRibbonContactSyncTab");
            resources.ApplyResources(this.chkBoxTaskSync, "chkBoxTaskSync");
            resources.ApplyResources(this.chkBoxAppoinmentSync, "chkBoxAppoinmentSync");
            resources.ApplyResources(this.chkContactSynchToSyvato, "chkContactSynchToSyvato");
            resources.ApplyResources(this.adxCmdBarPopupSyncAll, "adxCmdBarPopupSyncAll");
            resources.ApplyResources(this.adxCmdBtnSyncCalendar, "adxCmdBtnSyncCalendar");
            resources.ApplyResources(this.adxCmdBtnSyncTask, "adxCmdBtnSyncTask");
            resources.ApplyResources(this.adxCmdBtnSyncContact, "adxCmdBtnSyncContact");
            resources.ApplyResources(this.adxOlExpCmdBarRegistry, "adxOlExpCmdBarRegistry");
            resources.ApplyResources(this.adxCmdBtnAll, "adxCmdBtnAll");
            resources.ApplyResources(this.adxRibbonButton2, "adxRibbonButton2");
            resources.ApplyResources(this.adxRibbonMenu7, "adxRibbonMenu7");
            resources.ApplyResources(this.adxRibbonGroup5, "adxRibbonGroup5");
            resources.ApplyResources(this.adxRibbonButton15, "adxRibbonButton15");
            resources.ApplyResources(this.adxRibbonButton9, "adxRibbonButton9");
            resources.ApplyResources(this.adxRibbonButton14, "adxRibbonButton14");
            resources.ApplyResources(this.adxRibbonGroup2, "adxRibbonGroup2");
            resources.ApplyResources(this.adxRibbonMenu1, "adxRibbonMenu1");
            resources.ApplyResources(this.adxRibbonButton5, "adxRibbonButton5");
            resources.ApplyResources(this.adxRibbonGroup4, "adxRibbonGroup4");
            resources.ApplyResources(this.adxRibbonButton4, "adxRibbonButton4");
            resources.ApplyResources(this.adxRibbonContactGroup, "adxRibbonContactGroup");
            resources.ApplyResources(this.ribbonTabCalendar, "ribbonTabCalendar");
            resources.ApplyResources(this.adxCommandBarControl1, "adxCommandBarControl1");
            resources.ApplyResources(this.adxRibbonButton1, "adxRibbonButton1");
            resources.ApplyResources(this.adxRibbonButton8, "adxRibbonButton8");
            resources.ApplyResources(this.adxRibbonMenu3, "adxRibbonMenu3");
            resources.ApplyResources(this.adxRibbonButton6, "adxRibbonButton6");
            resources.ApplyResources(this.adxRibbonButton16, "adxRibbonButton16");
            resources.ApplyResources(this.adxRibbonMenu2, "adxRibbonMenu2");
            resources.ApplyResources(this.adxRibbonButton7, "adxRibbonButton7");
            resources.ApplyResources(this.contextMenuSectionEmailRegister, "contextMenuSectionEmailRegister");
            resources.ApplyResources(this.adxRibbonMenu5, "adxRibbonMenu5");
            resources.ApplyResources(this.ribbonTabMail, "ribbonTabMail");
            resources.ApplyResources(this.adxRibbonButton12, "adxRibbonButton12");
            resources.ApplyResources(this.ribbonTabContacts, "ribbonTabContacts");
            resources.ApplyResources(this.adxRibbonButton10, "adxRibbonButton10");
            resources.ApplyResources(this.ribbonTabTasks, "ribbonTabTasks");
            resources.ApplyResources(this.adxRibbonButton13, "adxRibbonButton13");
            resources.ApplyResources(this.adxRibbonButton3, "adxRibbonButton3");
            resources.ApplyResources(this.adxRibbonGroup6, "adxRibbonGroup6");
            resources.ApplyResources(this.adxRibbonButton11, "adxRibbonButton11");

            resources.ApplyResources(this.chkBoxTaskSync, "chkBoxTaskSync");
            resources.ApplyResources(this.chkBoxAppoinmentSync, "chkBoxAppoinmentSync");
            resources.ApplyResources(this.chkContactSynchToSyvato, "chkContactSynchToSyvato");


            // For host major version 12 and above, the command bar context menu is not turned into
            // a ribbon context menu. Registration from the ribbon context menu goes through
            // contextMenuMailRibbon and its dynamic menu instead.
            if (HostMajorVersion >= 12 /*2007*/)
            {
                contextMenuMail.UseForRibbon = false;
            }            
        }

        /// <summary>
        /// Turns off every sync checkbox on both the ribbon and the inspector toolbars, together
        /// with the contacts sync button.
        /// </summary>
        private void DisableControls()
        {
            chkBoxTaskSync.Enabled = false;
            adxRbnChkSyncTaskSyvato.Enabled = false;
            chkBoxAppoinmentSync.Enabled = false;
            adxRbnChkSyncSyvato.Enabled=false;
            adxChkSyncContact.Enabled = false;
            chkContactSynchToSyvato.Enabled = false;
            adxSyvatoSyncContacts.Enabled = false;
        }
        

        #endregion


        /// <summary>
        /// Exposes the OutlookApplication object to other classes
        /// </summary>
        public Outlook._Application OutlookApp { get { return HostApplication as Outlook._Application; } }

        /// <summary>
        /// Loads profiles once and caches them. Each row becomes a profile built from the id in
        /// column 0 and the name in column 1, and only ids above 0 are kept. For example, rows (7,
        /// "Sales") and (0, "Draft") produce a one-element list containing profile 7.
        /// </summary>
        public List<Syvato.Client.Outlook.EmailRegistration.EmailRegistrationProfile> EmailRegistrationProfileList
        {
            get
            {
                if (m_emailRegistrationProfileList == null)
                {

                    // Also stores the raw DataSet in a field, which DoCommandBarsUpdate later
                    // reads without going through this property.
                    EmailProfilesForRegistration = EmailRegistrationService.GetProfilesForRegistration();
                    if (EmailProfilesForRegistration != null)
                    {
                        m_emailRegistrationProfileList = new List<Syvato.Client.Outlook.EmailRegistration.EmailRegistrationProfile>();
                        // Only the first table of the DataSet is read.
                        foreach (DataRow row in EmailProfilesForRegistration.Tables[0].Rows)
                        {
                            Syvato.Client.Outlook.EmailRegistration.EmailRegistrationProfile emailRegistrationProfile = new Syvato.Client.Outlook.EmailRegistration.EmailRegistrationProfile();
                            emailRegistrationProfile.Id = CommonMethods.ToIntSafe(row[0], 0);
                            emailRegistrationProfile.Name = row[1].ToString();
                            if (emailRegistrationProfile.Id > 0)
                            {
                                m_emailRegistrationProfileList.Add(emailRegistrationProfile);
                            }
                        }
                    }
                }
                // Can return null when the service returned no DataSet. Every caller in this class
                // checks for null before looping.
                return m_emailRegistrationProfileList;
            }
        }

        /// <summary>
        /// Rebuilds the classic command bar registration buttons. Each profile produces two
        /// buttons, one in the explorer registry popup and one in the mail context menu section,
        /// and both route to profile_Click.
        /// </summary>
        private void AddProfilesToRegisterEmail()
        {
            try
            {                
                // Clearing first keeps repeated calls from stacking duplicate buttons in the
                // registry popup.
                adxOlExpCmdBarRegistry.Controls.Clear();
                adxCommandBarPopup1.Controls.Clear();
                if (EmailRegistrationProfileList != null) 
                {
                    foreach (EmailRegistrationProfile profile in EmailRegistrationProfileList)
                    {
                        AddinExpress.MSO.ADXCommandBarButton adxCommandBarButton = new AddinExpress.MSO.ADXCommandBarButton();
                        adxCommandBarButton.Caption = profile.Name;
                        // The id is encoded in the tag because profile_Click recovers it from the
                        // text after the last underscore. For example, profile 7 becomes
                        // "COMMANDBAR_7", which is parsed back to 7.
                        adxCommandBarButton.ControlTag = "COMMANDBAR_" + profile.Id.ToString();
                        adxCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
                        adxCommandBarButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(profile_Click);
                        adxCommandBarButton.Temporary = true;
                        adxOlExpCmdBarRegistry.Controls.Add(adxCommandBarButton);

                        AddinExpress.MSO.ADXCommandBarButton adxCommandBarButton2 = new AddinExpress.MSO.ADXCommandBarButton();
                        contextMenuSectionEmailRegister.Controls.Add(adxCommandBarButton2);                        
                        adxCommandBarButton2.Caption = profile.Name;
                        // Same encoding with a different prefix, so the tags of the two buttons
                        // for one profile do not collide. For example, "CONTEXTBAR_7" is still
                        // parsed back to 7.
                        adxCommandBarButton2.ControlTag = "CONTEXTBAR_" + profile.Id.ToString();
                        adxCommandBarButton2.ImageTransparentColor = System.Drawing.Color.Transparent;
                        adxCommandBarButton2.Click += new AddinExpress.MSO.ADXClick_EventHandler(profile_Click);
                        adxCommandBarButton2.Temporary = true;


                    }
                }
            }
            catch (Exception ex)
            {
                // When loading fails, the error is logged and a localized message is shown.
                // Buttons added before the failure remain in place.
                CommonMethods.LogError(ex);

                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorLoadingEmailProfiles"));
            }
        }

        /// <summary>
        /// The menu is dynamic, so this handler runs each time it opens. Clearing first and then
        /// regenerating the buttons reflects the current cached profile list.
        /// </summary>
        private void emailRegRibbonMenu_OnCreate(object sender, AddinExpress.MSO.ADXRibbonCreateMenuEventArgs e)
        {
            try
            {
                adxRibbonMenu2.Controls.Clear();                

                // The generated buttons reach the menu through e.AddControl inside
                // AddProfilesToButtons.
                AddProfilesToButtons(sender, e);

                
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);

                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorLoadingEmailProfiles"));
            }
        }

        /// <summary>
        /// Same rebuild as the main ribbon menu, applied to the mail item context menu on the
        /// ribbon.
        /// </summary>
        private void ContextMenuSectionEmailRegisterRibbon_OnCreate(object sender, AddinExpress.MSO.ADXRibbonCreateMenuEventArgs e)
        {
            try
            {
                contextMenuSectionEmailRegisterRibbon.Controls.Clear();

                AddProfilesToButtons(sender, e);
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorLoadingEmailProfiles"));
            }
        }

        /// <summary>
        /// Creates one ribbon button per cached profile. The profile id goes into Tag and its click
        /// handler is ribbonButton_OnClick, so no string parsing is needed on this path. Nothing is
        /// added when the list is null.
        /// </summary>
        private void AddProfilesToButtons(object sender, AddinExpress.MSO.ADXRibbonCreateMenuEventArgs e)
        {
            if (EmailRegistrationProfileList != null) 
            {
                foreach (EmailRegistrationProfile profile in EmailRegistrationProfileList)
                {
                    AddinExpress.MSO.ADXRibbonButton rbnButton = new AddinExpress.MSO.ADXRibbonButton();
                    // Ribbon ids have to be unique within a menu, and the profile id makes them
                    // so. For example, profile 12 gets "COMMANDBAR_12".
                    rbnButton.Id = "COMMANDBAR_" + profile.Id.ToString();
                    rbnButton.Caption = profile.Name;
                    rbnButton.Tag = profile.Id;
                    rbnButton.ImageTransparentColor = System.Drawing.Color.Transparent;
                    
                    // Every button shares one handler, which tells profiles apart by the Tag value
                    // set above.
                    rbnButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(ribbonButton_OnClick);
                    e.AddControl(rbnButton);
                    
                }
            }
        }

        /// <summary>
        /// Reads the profile id from Tag and starts registration only for ids above 0.
        /// </summary>
        private void ribbonButton_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            AddinExpress.MSO.ADXRibbonButton button = sender as AddinExpress.MSO.ADXRibbonButton;
            if (button != null)
            {
                if (button.Tag > 0)
                {                    
                    ProcessEmails(button.Tag);
                }
            }  
        }

        
        /// <summary>
        /// Shared click handler for classic buttons whose tags end in "_&lt;id&gt;". Those are the
        /// COMMANDBAR_, CONTEXTBAR_ and MY_UNIQUE_CONTEXTMENU_TAG_ buttons built in this class.
        /// </summary>
        private void profile_Click(object sender)
        {
            
            AddinExpress.MSO.ADXCommandBarButton button = sender as AddinExpress.MSO.ADXCommandBarButton;
            if (button != null)
            {
                string strControlTag = button.ControlTag;
                // Takes the text after the last underscore. For "MY_UNIQUE_CONTEXTMENU_TAG_12"
                // that is "12", giving 12. A tag without an underscore yields index -1 + 1 = 0, so
                // the whole tag is parsed.
                int ProfileId = CommonMethods.ToIntSafe(strControlTag.Substring(strControlTag.LastIndexOf("_") + 1), 0);
                
                // A value of 0 or below is ignored. This filters dataset rows that
                // DoCommandBarsUpdate turned into buttons even though their id was not positive.
                if (ProfileId > 0)
                {                    
                    ProcessEmails(ProfileId);
                }
            }   
        }

        /// <summary>
        /// Registers each selected mail with the given profile. The message body is sent first,
        /// then every attachment is uploaded under the returned item id, then the registration call
        /// is made, and on success the item id is stored on the mail.
        /// </summary>
        private void ProcessEmails(int profileId)
        {
            // Suppresses object model security prompts while the mail properties are read. The
            // finally block resets this on every exit path.
            securityManager1.DisableOOMWarnings = true;

            try
            {

                // Registration acts on the active explorer's selection, not on an open inspector.
                Outlook._Explorer activeExplorer = OutlookApp.ActiveExplorer();
                string registrationResult;
                string senderEmail = string.Empty;
                // Refresh ids in case user enabled more profiles
                EmailProfilesForRegistration = EmailRegistrationService.GetProfilesForRegistration();

                // Outlook selections are 1-based, so the loop below runs from 1 to Count
                // inclusive.
                Outlook.Selection selection = activeExplorer.Selection;
                if (selection != null && selection.Count > 0)
                {
                    // Set when at least one mail completes registration, so a single success
                    // message covers the whole batch.
                    bool hasRegisteredEmails = false;
                    for (int i = 1; i <= selection.Count; i++)
                    {
                        // Selected entries that are not mail items become null and are skipped
                        // through processEmail.
                        Outlook.MailItem mailItem = selection.Item(i) as Outlook.MailItem;
                        bool processEmail = mailItem != null;

                        // IsEmailregistered returns false for null, so non-mail entries never
                        // reach the prompt.
                        if (IsEmailregistered(mailItem))
                        {
                            // Literal "\n" pairs in the resource text become real line breaks and
                            // "#1" is replaced by the subject before the OK/Cancel question is
                            // shown.
                            DialogResult result = System.Windows.Forms.MessageBox.Show(
                                                        GlobalVariables.TranslationBuffer.GetString("confirmRegisterEmailAgain").Replace("\\n", "\n").Replace("#1", mailItem.Subject),
                                                        GlobalVariables.TranslationBuffer.GetString("confirmRegisterEmailAgainTitle"),
                                                        MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
                            // Only OK lets an already registered mail be sent again. Cancel skips
                            // that mail and moves on to the next one.
                            processEmail = (result == System.Windows.Forms.DialogResult.OK);
                        }
                        if (processEmail)
                        {                            
                            // A reply is created only to read the sender address from its first
                            // recipient. The reply is neither sent nor saved here.
                            Outlook.MailItem repliedMail = mailItem.Reply();                            
                            senderEmail = repliedMail.Recipients.Item(1).Address;                            
                            // The service returns the new item id. An id of 0 or below skips the
                            // attachment upload and the registration for this mail.
                            int ItemId = EmailRegistrationService.ProcessEmail(profileId, false, mailItem.Subject,
                                mailItem.HTMLBody, mailItem.Body, mailItem.To, mailItem.CC, mailItem.BCC, senderEmail);
                            if (ItemId > 0)
                            {
                                // Attachments are 1-based as well.
                                for (int j = 1; j <= mailItem.Attachments.Count; j++)
                                {
                                    Outlook.Attachment attachment = mailItem.Attachments.Item(j);
                                    // Only the bare file name is used for the temp file, so
                                    // directory parts in the attachment name cannot place the file
                                    // outside the temp directory.
                                    string attachmentFileName = GetAttachmentFileName(attachment.FileName);
                                    if (attachmentFileName == null)
                                    {
                                        continue;
                                    }
                                    // Each attachment is written to the shared temp directory
                                    // under its own file name. Two attachments with the same name
                                    // reuse the same path in turn.
                                    string emailfile = Syvato.Client.Core.ApplicationSettings.TempDirectory + System.IO.Path.DirectorySeparatorChar + attachmentFileName;
                                    attachment.SaveAsFile(emailfile);
                                    byte[] bDoc = Util.ReadFile(emailfile);
                                    string ContentType = Util.GetContentType(emailfile);
                                    // The bytes are read back from the saved file and uploaded
                                    // under the attachment's original FileName, linked to the item
                                    // id.
                                    EmailRegistrationService.ProcessEmailAttachment(bDoc, attachment.FileName, ItemId);
                                }
                                // A non-empty result is treated as success. A null or empty result
                                // leaves the mail unmarked, so it can be registered again later
                                // without a prompt.
                                registrationResult = EmailRegistrationService.RegisterEmail(profileId, ItemId);
                                if (!string.IsNullOrEmpty(registrationResult))
                                {                                    
                                    // Stores the item id as a numeric user property.
                                    // IsEmailregistered looks for this property and asks the
                                    // server about it the next time this mail is selected.
                                    Outlook.UserProperty userProperty = mailItem.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber, false,
                                                                                                false);
                                    userProperty.Value = ItemId;
                                    mailItem.Save();
                                    hasRegisteredEmails = true;
                                }
                            }                            
                        }
                    }
                    if (hasRegisteredEmails)
                    {                        
                        // Shown once after the loop, and only if at least one mail succeeded.
                        GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("emailRegistered").Replace("\\n", Environment.NewLine));
                    }
                }
                else
                {
                    // Shown when nothing is selected. A selection made up only of non-mail items
                    // takes the other branch and shows no message.
                    GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("noEmailsSelectedForRegistration").Replace("\\n", "\n"));
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining mails. Mails already processed keep their
                // saved SyvatoItemId property.
                CommonMethods.LogError(ex);

                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorRegisteringEmails"));
            }
            finally
            {
                // Always reached, so the security prompts are switched back on even after a
                // failure.
                securityManager1.DisableOOMWarnings = false;
            }

        }

        /// <summary>
        /// Returns the plain file name of an attachment without any directory part,
        /// or null if no usable file name remains.
        /// </summary>
        private static string GetAttachmentFileName(string fileName)
        {
            // Path.GetFileName keeps only the part after the last directory separator. For
            // example, "..\\docs\\report.pdf" gives "report.pdf", and a null input is treated as
            // an empty string.
            string name = System.IO.Path.GetFileName(fileName ?? string.Empty);
            // An empty result, "." or ".." cannot name a file inside the temp directory, so the
            // caller skips that attachment.
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
            {
                return null;
            }
            return name;
        }

        /// <summary>
        /// Function used to dynamically add a command bar control to an option
        /// </summary>
        /// <param name="container"></param>
        /// <param name="ctrlType"></param>
        /// <param name="caption"></param>
        /// <param name="controlTag"></param>
        /// <param name="before"></param>
        /// <param name="beginGroup"></param>
        /// <param name="eventHandler"></param>
        /// <returns></returns>
        internal AddinExpress.MSO.ADXCommandBarControl AddControl(object container, Type ctrlType, string caption, string controlTag,
            int before, bool beginGroup, object eventHandler)
        {
            // Adds a control of the given type to a classic command bar or popup and optionally
            // wires a handler. It returns null when the container is neither of those types.
            AddinExpress.MSO.ADXCommandBarControl ctrl = null;
            AddinExpress.MSO.ADXBaseControlCollection ctrls = null;

            // get the proper container
            if (container is ADXCommandBar)
                ctrls = (container as ADXCommandBar).Controls;
            else if (container is ADXCommandBarPopup)
                ctrls = (container as ADXCommandBarPopup).Controls;
            // Any container type other than ADXCommandBar or ADXCommandBarPopup returns null here,
            // before anything is added.
            if (ctrls == null)
                return null;

            // When a control with the same tag already exists, the handler is unsubscribed first,
            // so adding it again below leaves it attached only once.
            if (eventHandler != null)
            {
                ctrl = ctrls.GetControlByControlTag(controlTag, false/* non-recursive*/);
                if (ctrl != null)
                {
                    // The switch is on the type's simple name, so these strings must match the
                    // class names exactly. A type that is not listed gets no unsubscription.
                    switch (ctrlType.Name)
                    {  // else remove the handler and add again
                        case "ADXCommandBarButton":
                            ctrl.AsButton.Click -= eventHandler as ADXClick_EventHandler; break;
                        case "ADXCommandBarComboBox":
                            ctrl.AsComboBox.Change -= eventHandler as ADXChange_EventHandler; break;
                        case "ADXCommandBarDropDownList":
                            ctrl.AsDropDownList.Change -= eventHandler as ADXChange_EventHandler; break;
                        case "ADXCommandBarEdit":
                            ctrl.AsEdit.Change -= eventHandler as ADXChange_EventHandler; break;
                    }
                }
            }

            // The control is added with the given tag and position. The returned control is then
            // configured and wired to the handler.
            ctrl = ctrls.Add(ctrlType, controlTag, 1, before, true);
            ctrl.BeginGroup = beginGroup;
            ctrl.Caption = caption;
            switch (ctrlType.Name)
            {
                case "ADXCommandBarButton":
                    // Buttons show their caption only, without an icon.
                    ctrl.AsButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.adxMsoButtonCaption;
                    if (eventHandler != null)
                        ctrl.AsButton.Click += eventHandler as AddinExpress.MSO.ADXClick_EventHandler;
                    break;
                case "ADXCommandBarComboBox":
                    if (eventHandler != null)
                        ctrl.AsComboBox.Change += eventHandler as AddinExpress.MSO.ADXChange_EventHandler;
                    break;
                case "ADXCommandBarDropDownList":
                    if (eventHandler != null)
                        ctrl.AsDropDownList.Change += eventHandler as AddinExpress.MSO.ADXChange_EventHandler;
                    break;
                case "ADXCommandBarEdit":
                    if (eventHandler != null)
                        ctrl.AsEdit.Change += eventHandler as AddinExpress.MSO.ADXChange_EventHandler;
                    break;
                // Popups take no handler. They are only containers for the buttons added into them
                // later.
                case "ADXCommandBarPopup":
                    break;

            }

            // The caller uses the returned control as the container for its child buttons.
            return ctrl;
        }
        
        /// <summary>
        /// Decides whether a mail was registered before. The check needs a SyvatoItemId property,
        /// uses the cached RegisteredInSyvato flag if one exists, and otherwise asks the server and
        /// caches only a positive answer. For example, id 42 with no flag and a server answer of
        /// true adds the flag and saves, so the next call needs no server round trip.
        /// </summary>
        private bool IsEmailregistered(Outlook.MailItem mailItem)
        {
            if (mailItem == null)
            {
                return false;
            }

            Outlook.UserProperty userProperty = mailItem.UserProperties.Find("SyvatoItemId", true);
            if (userProperty != null)
            {
                Outlook.UserProperty userPropertyRegister = mailItem.UserProperties.Find("RegisteredInSyvato", true);
                bool bIsEmailRegistered = false;
                if (userPropertyRegister != null)
                {
                    // A cached flag is trusted without asking the server again.
                    bIsEmailRegistered = CommonMethods.ToBoolSafe(userPropertyRegister.Value, false);
                    
                }
                else
                {
                    // The stored id is converted with a default of 0 before the server is asked.
                    int ItemId = CommonMethods.ToIntSafe(userProperty.Value, 0);
                    bIsEmailRegistered = EmailRegistrationService.IsEmailRegistered(ItemId);
                    if (bIsEmailRegistered)
                    {
                        // Only a true answer is cached. A false answer writes nothing, so the
                        // server is asked again on the next check.
                        Outlook.UserProperty userPropertyRegisteredInSyvato = mailItem.UserProperties.Add("RegisteredInSyvato", Outlook.OlUserPropertyType.olYesNo, false, null);
                        userPropertyRegisteredInSyvato.Value = true;
                        mailItem.Save();
                    }
                }
                // False here still means the mail has an id but was not confirmed, so
                // ProcessEmails goes ahead without asking the user.
                return bIsEmailRegistered;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds a registration popup with one button per profile row to the classic "Context Menu"
        /// command bar. This happens only for host major versions 10 and 11, only when the profile
        /// DataSet has rows, and only when exactly one item is selected. Every COM object obtained
        /// here is released in nested finally blocks.
        /// </summary>
        internal void DoCommandBarsUpdate()
        {
            Outlook.Selection selection = null;
            Outlook._Explorer Explr = null;
            Outlook.MAPIFolder currentFolder = null;
            // The DataSet is filled only after EmailRegistrationProfileList has been read or
            // ProcessEmails has run. Until then this method does nothing.
            if (OutlookApp != null && HostMajorVersion > 9 && HostMajorVersion < 12 && EmailProfilesForRegistration != null &&
                EmailProfilesForRegistration.Tables != null && EmailProfilesForRegistration.Tables.Count > 0 &&
                EmailProfilesForRegistration.Tables[0] != null && EmailProfilesForRegistration.Tables[0].Rows != null && EmailProfilesForRegistration.Tables[0].Rows.Count > 0)
            {
                try
                {                    
                    Explr = OutlookApp.ActiveExplorer();
                    if (Explr != null)
                    {
                        try
                        {
                            currentFolder = Explr.CurrentFolder;

                            // If reading the selection fails, it is treated as having no
                            // selection, and the popup is not added.
                            try
                            {
                                selection = Explr.Selection;
                            }
                            catch
                            {
                                selection = null;
                            }

                            // The popup is added only for a single selected item.
                            if (selection != null && selection.Count == 1)
                            {
                                // CommandBarsObj is pointed at the explorer's command bars for the
                                // lookup below and reset to null once the context menu has been
                                // processed.
                                CommandBarsObj = Explr.CommandBars;

                                Office.CommandBar cmdBarContext = FindCommandBarObj("Context Menu") as Office.CommandBar;
                                try
                                {
                                    if (cmdBarContext != null)
                                    {
                                        if (cmdBarContext.Controls.Count > 0)
                                        {
                                            AddinExpress.MSO.ADXCommandBarControl ctrl = null;

                                            try
                                            {
                                                // The wrapper is created once and then reused. Only
                                                // the underlying command bar object is rebound on
                                                // each update.
                                                if (adxCommandBar == null)
                                                {
                                                    adxCommandBar = new ADXCommandBar();
                                                    adxCommandBar.CommandBarName = "Context Menu";
                                                    adxCommandBar.Protection = ADXMsoBarProtection.adxMsoBarNoProtection;                                                    
                                                }
                                                adxCommandBar.CommandBarObj = cmdBarContext;
                                                adxCommandBar.UpdateCommandBarObj(this);                                                

                                                try
                                                {
                                                    // The popup is first tried at position 3. If that
                                                    // throws, a second popup with a different tag is
                                                    // tried at position 0, and if that also fails, the
                                                    // error is logged and no profile buttons are added.
                                                    ctrl = AddControl(adxCommandBar, typeof(ADXCommandBarPopup),
                                                     "&" + GlobalVariables.TranslationBuffer.GetString("registerInSyvato"),
                                                        "MY_UNIQUE_PARENTCONTEXTMENU_ID_3", 3, false, null);
                                                }
                                                catch
                                                {
                                                    try
                                                    {
                                                        ctrl = AddControl(adxCommandBar, typeof(ADXCommandBarPopup),
                                                         "&" + GlobalVariables.TranslationBuffer.GetString("registerInSyvato"),
                                                            "MY_UNIQUE_PARENTCONTEXTMENU_ID_0", 0, false, null);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        ctrl = null;
                                                        CommonMethods.LogError(ex);
                                                    }
                                                }
                                                if (ctrl != null)
                                                {

                                                    // The buttons come straight from the raw rows, so a
                                                    // row with id 0 also gets a button. profile_Click
                                                    // then ignores it because of its check for ids above
                                                    // 0.
                                                    foreach (DataRow row in EmailProfilesForRegistration.Tables[0].Rows)
                                                    {
                                                        try
                                                        {

                                                            // The tag ends in "_<id>" for profile_Click to
                                                            // parse. Passing the handler lets AddControl detach
                                                            // it first, so repeated updates do not stack click
                                                            // handlers.
                                                            AddControl(ctrl, typeof(AddinExpress.MSO.ADXCommandBarButton),
                                                                row[1].ToString(), "MY_UNIQUE_CONTEXTMENU_TAG_" + row[0].ToString(), 0,
                                                                false, new AddinExpress.MSO.ADXClick_EventHandler(profile_Click));

                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            // A failure on one row is logged and the remaining
                                                            // rows are still added.
                                                            CommonMethods.LogError(ex);
                                                        }
                                                    }
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                CommonMethods.LogError(ex);
                                            }
                                        }

                                    }
                                }
                                finally
                                {
                                    // The context menu command bar is released even when adding
                                    // controls fails.
                                    if (cmdBarContext != null)
                                        Marshal.ReleaseComObject(cmdBarContext);
                                }

                                CommandBarsObj = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            CommonMethods.LogError(ex);
                        }
                        finally
                        {

                            // The selection and the current folder are released in every case,
                            // including when the selection count was not 1.
                            if (selection != null)
                                Marshal.ReleaseComObject(selection);

                            if (currentFolder != null)
                                Marshal.ReleaseComObject(currentFolder);
                        }
                    }
                }
                catch (Exception ex)
                {
                    CommonMethods.LogError(ex);
                }
                finally
                {
                    if (Explr != null)
                    {
                        // The explorer reference obtained at the top is released last.
                        Marshal.ReleaseComObject(Explr);
                    }
                }
            }
        }


        /// <summary>
        /// Rebuilds the classic context menu entries each time the host reports a command bar
        /// update.
        /// </summary>
        private void adxOutlookEvents_CommandBarsUpdate(object sender, EventArgs e)
        {
            DoCommandBarsUpdate();
        }

        /// <summary>
        /// Only fetches the Explorers collection and releases it again. Nothing else is done with
        /// it.
        /// </summary>
        private void adxOutlookEvents_ExplorerClose(object sender, object explorer)
        {
            Outlook._Explorers explorersObj = null;

            try
            {
                explorersObj = OutlookApp.Explorers;
            }
            catch
            { }
            finally
            {
                if (explorersObj != null && Marshal.IsComObject(explorersObj))
                    Marshal.ReleaseComObject(explorersObj);
            }
        }

        /// <summary>
        /// When an item window opens, the sync checkboxes are synchronized with the item's
        /// SyncWithSyvato property. If the property is missing, it is created with value true, so
        /// items default to being synced. Existing tasks and appointments also put their positive
        /// SyvatoItemId into selectedItemIdList.
        /// </summary>
        private void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            Outlook.Inspector newInspector = inspector as Outlook.Inspector;
            if (newInspector != null)
            {
                if (newInspector.CurrentItem != null)
                {
                    // The list is cleared only when the inspector has an item. An inspector
                    // without an item leaves the previous selection in place.
                    selectedItemIdList.Clear();
                    if (newInspector.CurrentItem is Outlook.TaskItem)
                    {
                        Outlook.TaskItem taskItem = newInspector.CurrentItem as Outlook.TaskItem;
                        if (taskItem != null)
                        {
                            Outlook.UserProperty taskSyncProperty = taskItem.UserProperties.Find("SyncWithSyvato", true);
                            if (taskSyncProperty != null)
                            {
                                // The property value is compared as lowercase text. For example, a
                                // value of true gives "True", which becomes "true", so the box is
                                // checked. Changing Checked raises CheckedChanged, which writes
                                // the value back to whatever item ActiveInspector returns.
                                chkBoxTaskSync.Checked = (taskSyncProperty.Value).ToString().ToLower() == "true";
                                adxRbnChkSyncTaskSyvato.Pressed =(taskSyncProperty.Value).ToString().ToLower() == "true";

                                Outlook.UserProperty taskIdProperty = taskItem.UserProperties.Find("SyvatoItemId", true);
                                if (taskIdProperty != null)
                                {
                                    int ItemId = CommonMethods.ToIntSafe(taskIdProperty.Value, 0);
                                    if (ItemId > 0)
                                    {
                                        // Only ids above 0 are recorded, so a task without a
                                        // server id adds nothing.
                                        selectedItemIdList.Add(ItemId);
                                    }
                                }
                            }
                            else
                            {
                                chkBoxTaskSync.Checked = true;
                                adxRbnChkSyncTaskSyvato.Pressed = true;
                                // A task without the property is switched on and gets the property
                                // with value true.
                                Task.SetTaskSyncUserProperty(taskItem, true);
                            }
                        }
                    }
                    else if (newInspector.CurrentItem is Outlook.AppointmentItem)
                    {
                        Outlook.AppointmentItem appointmentItem = newInspector.CurrentItem as Outlook.AppointmentItem;
                        if (appointmentItem != null)
                        {
                            Outlook.UserProperty appointmentItemSyncProperty = appointmentItem.UserProperties.Find("SyncWithSyvato", true);
                            if (appointmentItemSyncProperty != null)
                            {
                                // Same text comparison as for tasks, applied to the appointment
                                // checkbox and the appointment ribbon checkbox.
                                chkBoxAppoinmentSync.Checked = (appointmentItemSyncProperty.Value).ToString().ToLower() == "true";
                                adxRbnChkSyncSyvato.Pressed = (appointmentItemSyncProperty.Value).ToString().ToLower() == "true";

                                Outlook.UserProperty appointmentItemIdProperty = appointmentItem.UserProperties.Find("SyvatoItemId", true);
                                if (appointmentItemIdProperty != null)
                                {
                                    int ItemId = CommonMethods.ToIntSafe(appointmentItemIdProperty.Value, 0);
                                    if (ItemId > 0)
                                    {
                                        selectedItemIdList.Add(ItemId);
                                    }
                                }
                            }
                            else
                            {
                                chkBoxAppoinmentSync.Checked = true;
                                adxRbnChkSyncSyvato.Pressed = true;
                                // An appointment without the property is switched on and marked
                                // for sync.
                                Calendar.SetAppointmentSyncUserProperty(appointmentItem, true);
                            }
                        }
                    }
                    else if (newInspector.CurrentItem is Outlook.ContactItem)
                    {
                        Outlook.ContactItem contact = newInspector.CurrentItem as Outlook.ContactItem;
                        if (contact != null)
                        {
                            Outlook.UserProperty contactSyncProperty = contact.UserProperties.Find("SyncWithSyvato", true);
                            if (contactSyncProperty != null)
                            {
                                // Contacts only mirror the flag. No contact id is added to
                                // selectedItemIdList.
                                chkContactSynchToSyvato.Checked = (contactSyncProperty.Value).ToString().ToLower() == "true";
                                adxChkSyncContact.Pressed = (contactSyncProperty.Value).ToString().ToLower() == "true";
                            }
                            else
                            {
                                chkContactSynchToSyvato.Checked = true;
                                adxChkSyncContact.Pressed = true;
                                // A contact without the property is switched on and marked for
                                // sync.
                                Contact.SetSyncUserProperty(contact, true);
                            }
                        }
                    }

                }


            }
        }



        /// <summary>
        /// The ribbon entry point for syncing everything. The ribbon sender is passed through, and
        /// the target ignores it.
        /// </summary>
        private void RibbonButton_SyncAll(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            adxCmdBtnAll_Click(sender);
        }

        /// <summary>
        /// Ribbon entry point for calendar sync.
        /// </summary>
        private void RibbonButton_SyncCalendar(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            SyncCalendar_Click(sender);
        }

        /// <summary>
        /// Ribbon entry point for task sync.
        /// </summary>
        private void RibbonButton_SyncTasks(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            SyncTasks_Click(sender);
        }

        /// <summary>
        /// Ribbon entry point for contact sync.
        /// </summary>
        private void RibbonButton_SyncContacts(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            SyncContacts_Click(sender);
        }

        /// <summary>
        /// Writes the ribbon checkbox state to the SyncWithSyvato property of the appointment in
        /// the active inspector. If the active item is not an appointment, nothing is written.
        /// </summary>
        private void adxRbnChkSyncSyvato_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            Outlook.Inspector inspector = null;
            try
            {
                inspector = OutlookApp.ActiveInspector();
                if (inspector != null)
                {
                    Outlook.AppointmentItem appointmentItem = inspector.CurrentItem as Outlook.AppointmentItem;
                    if (appointmentItem != null)
                    {
                        Calendar.SetAppointmentSyncUserProperty(appointmentItem, pressed);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
            finally
            {
                // The inspector is released after use, whether or not the write succeeded.
                if (inspector != null && Marshal.IsComObject(inspector))
                {
                    Marshal.ReleaseComObject(inspector);
                }
            }
        }

        /// <summary>
        /// Same write as the ribbon handler, taking the value from the toolbar checkbox. It also
        /// runs when NewInspector sets Checked programmatically.
        /// </summary>
        private void chkBoxAppoinmentSync_CheckedChanged(object sender, EventArgs e)
        {
            Outlook.Inspector inspector = null;
            try
            {
                CheckBox chkBoxAppoinment = sender as CheckBox;
                if (chkBoxAppoinment != null)
                {
                    inspector = OutlookApp.ActiveInspector();
                    if (inspector != null)
                    {
                        Outlook.AppointmentItem appointmentItem = inspector.CurrentItem as Outlook.AppointmentItem;
                        if (appointmentItem != null)
                        {
                            Calendar.SetAppointmentSyncUserProperty(appointmentItem, chkBoxAppoinment.Checked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
            finally
            {
                if (inspector != null && Marshal.IsComObject(inspector))
                {
                    Marshal.ReleaseComObject(inspector);
                }
            }
        }

        /// <summary>
        /// Sends deletions first, then syncs the calendar, then shows completion.
        /// DeleteDeletedItemsFromSyvato logs its own errors, so a failure there does not stop the
        /// calendar sync.
        /// </summary>
        private void SyncCalendar_Click(object sender)
        {
            try
            {
                DeleteDeletedItemsFromSyvato();
                SyncCalendarWithSyvato();

                GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("calendarSynchronizationCompleted"));
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorSynchronizingCalendar"));
            }

        }

        /// <summary>
        /// Pulls server items into Outlook, then pushes Outlook items to the server, both under one
        /// session id. The last-sync time moves forward only if both steps finish without throwing,
        /// so after a failure the next run covers the same window again.
        /// </summary>
        private void SyncCalendarWithSyvato()
        {
            securityManager1.DisableOOMWarnings = true;

            try
            {
                // The session id is the decimal text of the current tick count, shared by every
                // call in this run.
                string syncSessionId = System.DateTime.Now.Ticks.ToString();

                // The pull runs first, while OutlookLastCalendarSync still holds the previous
                // run's time, and the push below compares against that same value.
                GetCalendarItemsFromSyvato(syncSessionId);
                SendOutLookAppoinmentToSyvato(syncSessionId);

                // Update sync time
                GlobalVariables.Settings.OutlookLastCalendarSync = System.DateTime.Now;
                // Persists the new timestamp that was set just above. The next run will only look
                // at changes made after this moment.
                GlobalVariables.Settings.SaveSyncDates();
            }
            finally
            {
                securityManager1.DisableOOMWarnings = false;
            }
        }

        /// <summary>
        /// Gets the calendar items from Syvato and Saves
        /// it to Outlook.
        /// </summary>
        private void GetCalendarItemsFromSyvato(string syncSessionId)
        {

            // The calendar query sends the stored credentials together with the last calendar sync
            // time.
            DataSet syvatoAppoinmentSet = CalendarService.GetCalendarItemsForOutLookSyncronization(
                                                                 GlobalVariables.Settings.Username,
                                                                 GlobalVariables.Settings.Password,
                                                                 GlobalVariables.Settings.OutlookLastCalendarSync);

            if (syvatoAppoinmentSet != null)
            {
                // A null result or a DataSet without tables means nothing is pulled. Only the
                // first table is used.
                if (syvatoAppoinmentSet.Tables.Count > 0)
                {
                    // The current flagged Outlook appointments are passed in so that server rows
                    // can be matched against existing items.
                    List<Outlook.AppointmentItem> outlookAppoinments = GetAllOutlookAppoinments();
                    Calendar.AddOrUpdateSyvatoAppoinmentToOutLook(syvatoAppoinmentSet.Tables[0], outlookAppoinments, OutlookApp, syncSessionId);
                }
            }
        }


        /// <summary>
        /// Gets the appoiments form Outlook and saves it to
        /// Syvato.
        /// </summary>
        private void SendOutLookAppoinmentToSyvato(string syncSessionId)
        {
            // ReSharper disable UseObjectOrCollectionInitializer
            List<Outlook.AppointmentItem> outlookNewAppoinments = GetNewOutlookAppoinments();
            // ReSharper restore UseObjectOrCollectionInitializer

            Calendar.SaveNewOutlookAppoinmentToSyvato(outlookNewAppoinments);

            // Update only if any synced items are available

            // ReSharper disable UseObjectOrCollectionInitializer
            outlookNewAppoinments = GetAllOutlookAppoinments();
            // ReSharper restore UseObjectOrCollectionInitializer

            if (outlookNewAppoinments.Count > 0)
            {
                // The second pass runs over every flagged appointment, including those just sent
                // as new.
                foreach (Outlook.AppointmentItem outlookAppoinment in outlookNewAppoinments)
                {
                    // Only items changed after the last sync are pushed. For example, with a last
                    // sync at 10:00, an item modified at 10:05 is sent and one modified at 9:50 is
                    // skipped.
                    if (outlookAppoinment.LastModificationTime > GlobalVariables.Settings.OutlookLastCalendarSync)
                    {
                        Calendar.UpdateAppointmentInSyvato(outlookAppoinment, syncSessionId);               
                    }
                }
            }

            outlookNewAppoinments = null;
        }


        /// <summary>
        /// Returns all appointments from outlook which is selected to be synchronized
        /// </summary>
        /// <returns>List<Outlook.AppointmentItem></returns>
        private List<Outlook.AppointmentItem> GetAllOutlookAppoinments()
        {
            // Reads the default Calendar folder of the MAPI namespace.
            Outlook.NameSpace nSpace = OutlookApp.GetNamespace("MAPI");
            Outlook.MAPIFolder folder = nSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            Outlook.Items outlookItems = folder.Items;

            // ReSharper disable UseObjectOrCollectionInitializer
            List<Outlook.AppointmentItem> outlookAppoinments = new List<Outlook.AppointmentItem>();
            // ReSharper restore UseObjectOrCollectionInitializer

            object outlookItem = outlookItems.GetFirst();
            // GetNext returns null after the last item, which ends the walk. Items that are not
            // appointments are skipped and the walk continues.
            while (outlookItem != null)
            {
                Outlook.AppointmentItem outlookAppoinment = outlookItem as Outlook.AppointmentItem;
                if (outlookAppoinment != null)
                {
                    Outlook.UserProperty syncWithSyvatoProperty = outlookAppoinment.UserProperties.Find("SyncWithSyvato", true);
                    if (syncWithSyvatoProperty != null)
                    {
                        // Keeps only appointments whose SyncWithSyvato value converts to true. A
                        // missing property or a value that converts to false leaves the item out.
                        if (CommonMethods.ToBoolSafe(syncWithSyvatoProperty.Value, false))
                        {
                            outlookAppoinments.Add(outlookAppoinment);
                        }
                    }
                }
                outlookItem = outlookItems.GetNext();
            }

            return outlookAppoinments;
        }


        /// <summary>
        /// Returns all new appointments from outlook which is selected to be synchronized
        /// </summary>
        /// <returns>List<Outlook.AppointmentItem>.</returns>
        private List<Outlook.AppointmentItem> GetNewOutlookAppoinments()
        {
            // Collects appointments that have no SyvatoItemId yet and were created after the last
            // calendar sync. An unflagged one is switched on and saved as it is collected.
            Outlook.NameSpace nSpace = OutlookApp.GetNamespace("MAPI");
            Outlook.MAPIFolder folder = nSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
            Outlook.Items outlookItems = folder.Items;

            // ReSharper disable UseObjectOrCollectionInitializer
            List<Outlook.AppointmentItem> outlookAppoinments = new List<Outlook.AppointmentItem>();
            // ReSharper restore UseObjectOrCollectionInitializer

            object outlookItem = outlookItems.GetFirst();
            while (outlookItem != null)
            {
                if (outlookItem is Outlook.AppointmentItem)
                {
                    Outlook.AppointmentItem outlookAppoinment = outlookItem as Outlook.AppointmentItem;
                    if (outlookAppoinment != null)
                    {
                        Outlook.UserProperty syncWithSyvatoProperty = outlookAppoinment.UserProperties.Find("SyncWithSyvato", true);
                        Outlook.UserProperty syvatoItemIdOutlookProperty = outlookAppoinment.UserProperties.Find("SyvatoItemId", true);
                        // Having a SyvatoItemId means the server already knows the item, so in
                        // both branches only items without an id count as new.
                        if (syncWithSyvatoProperty != null && syvatoItemIdOutlookProperty == null)
                        {
                            // A flagged item must have the value "true" and a creation time after
                            // the last sync. For example, a flagged item created before the last
                            // sync is not treated as new.
                            if ((syncWithSyvatoProperty.Value).ToString().ToLower() == "true" && outlookAppoinment.CreationTime > GlobalVariables.Settings.OutlookLastCalendarSync)
                            {
                                outlookAppoinments.Add(outlookAppoinment);
                            }
                        }
                        else if (syncWithSyvatoProperty == null && syvatoItemIdOutlookProperty == null && outlookAppoinment.CreationTime > GlobalVariables.Settings.OutlookLastCalendarSync)
                        {
                            /* [US16269]                             
                             * 1. Create new non Syvato appointment item
                             * 2. Synchronize it to Syvato
                             * 3. Now Edit the item to make it Syvato appointment item (Under item properties set sync with Syvato checkbox to checked)
                             * 4. Again SYnchronize. Now error message 'Index out of 
                             * rage.... appointment item not eist...' is shown.              
                             */
                            outlookAppoinments.Add(outlookAppoinment);
                            // The flag is written and saved here, so later passes and
                            // GetAllOutlookAppoinments see the item as synced.
                            Calendar.SetAppointmentSyncUserProperty(outlookAppoinment, true);

                            outlookAppoinment.Save();
                        }
                    }
                }
                // The walk continues past items that are not appointments until GetNext returns
                // null.
                outlookItem = outlookItems.GetNext();
            }
            return outlookAppoinments;
        }

        /// <summary>
        /// Same order as the calendar button: deletions first, then the task sync, then a
        /// completion or error message.
        /// </summary>
        private void SyncTasks_Click(object sender)
        {
            try
            {
                DeleteDeletedItemsFromSyvato();
                SyncTaskWithSyvato();

                GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("taskSynchronizationCompleted"));
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorSynchronizingTasks"));
            }

        }

        /// <summary>
        /// Pull then push under one session id. The task timestamp moves forward only if both steps
        /// succeed.
        /// </summary>
        private void SyncTaskWithSyvato()
        {
            securityManager1.DisableOOMWarnings = true;

            try
            {

                // Decimal text of the current tick count, shared by every task call in this run.
                string syncSessionId = System.DateTime.Now.Ticks.ToString();

                // The pull runs against the previous task sync time, before the push below
                // compares against that same value.
                GetTasksFromSyvato(syncSessionId);
                SendOutlookTasksToSyvato(syncSessionId);
                // Update sync time
                GlobalVariables.Settings.OutlookLastTaskSync = System.DateTime.Now;
                // Persists the new task timestamp.
                GlobalVariables.Settings.SaveSyncDates();
            }
            finally
            {
                securityManager1.DisableOOMWarnings = false;
            }
        }

        /// <summary>
        /// Gets the tasks form Syvato and Saves
        /// it to Outlook.
        /// </summary>
        private void GetTasksFromSyvato(string syncSessionId)
        {
            // The task query passes only the last task sync time, unlike the calendar query, which
            // also sends credentials.
            System.Data.DataSet syvatoTaskSet = TaskService.GetTaskForOutLookSyncronization(GlobalVariables.Settings.OutlookLastTaskSync);

            if (syvatoTaskSet != null)
            {
                if (syvatoTaskSet.Tables.Count > 0)
                {
                    // Existing flagged tasks are passed in so that server rows can be matched.
                    List<Outlook.TaskItem> outlookTasks = this.GetAllOutlookTasks();
                    Task.AddOrUpdateSyvatoTasksToOutlook(syvatoTaskSet.Tables[0], outlookTasks, OutlookApp, syncSessionId);
                }
            }
        }

        /// <summary>
        /// Gets the tasks from Outlook and saves
        /// them to Syvato.
        /// </summary>
        private void SendOutlookTasksToSyvato(string syncSessionId)
        {
            // ReSharper disable UseObjectOrCollectionInitializer
            List<Outlook.TaskItem> outlookNewTasks = GetNewOutlookTasks();
            // ReSharper restore UseObjectOrCollectionInitializer

            if (outlookNewTasks.Count > 0)
            {
                // The save call is made only when there is at least one new task.
                Task.SaveNewOutlookTaskToSyvato(outlookNewTasks);
            }

            // Update only if any synced items are available

            // ReSharper disable UseObjectOrCollectionInitializer
            outlookNewTasks = GetAllOutlookTasks();
            // ReSharper restore UseObjectOrCollectionInitializer

            if (outlookNewTasks.Count > 0)
            {
                // Second pass over every flagged task, including the ones just sent as new.
                foreach (Outlook.TaskItem outlookTask in outlookNewTasks)
                {
                    // Only tasks modified after the last task sync are pushed. For example, with a
                    // last sync at 10:00, a task modified at 10:05 is sent.
                    if (outlookTask.LastModificationTime > GlobalVariables.Settings.OutlookLastTaskSync)
                    {
                        Task.UpdateTaskInSyvato(outlookTask, syncSessionId);
                    }
                }
            }

            outlookNewTasks = null;
        }


        /// <summary>
        /// Returns all outlook tasks for synchronization
        /// </summary>
        /// <returns>List<Outlook.TaskItem> of all tasks which are to be synchronized</returns>
        private List<Outlook.TaskItem> GetAllOutlookTasks()
        {
            // Reads the default Tasks folder of the MAPI namespace.
            Outlook.NameSpace nSpace = OutlookApp.GetNamespace("MAPI");
            Outlook.MAPIFolder folder = nSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);
            // The restriction keeps only items of normal sensitivity, which has the value 0 in the
            // OlSensitivity enumeration. Personal, private and confidential tasks are never
            // synced.
            Outlook.Items outlookItems = folder.Items.Restrict("[Sensitivity] = 0");

            List<Outlook.TaskItem> outlookTasks = new List<Outlook.TaskItem>();
            Outlook.TaskItem outlookTask = null;

            // Each element is cast with as, so an element that is not a task yields null and ends
            // the walk, just as the end of the collection does.
            outlookTask = outlookItems.GetFirst() as Outlook.TaskItem;
            while (outlookTask != null)
            {
                Outlook.UserProperty syncWithSyvatoProperty = outlookTask.UserProperties.Find("SyncWithSyvato", true);
                if (syncWithSyvatoProperty != null)
                {
                    // Only a SyncWithSyvato value whose text is "true" selects the task.
                    if ((syncWithSyvatoProperty.Value).ToString().ToLower() == "true")
                    {
                        outlookTasks.Add(outlookTask);
                    }
                }
                outlookTask = outlookItems.GetNext() as Outlook.TaskItem;
            }

            return outlookTasks;

        }



        /// <summary>
        /// Returns all new and not synced outlook tasks for synchronization
        /// </summary>
        /// <returns>List<Outlook.TaskItem></returns>
        private List<Outlook.TaskItem> GetNewOutlookTasks()
        {
            // Unlike the calendar version, a flagged task without an id counts as new regardless
            // of its creation time. An unflagged task counts only if it was created after the last
            // task sync. The finally block releases the references held at exit.
            Outlook.NameSpace nSpace = null;
            Outlook.MAPIFolder folder = null;
            Outlook.Items outlookItems = null;
            Outlook.TaskItem outlookTask = null;
            Outlook.UserProperty syncWithSyvatoProperty = null;
            Outlook.UserProperty syvatoItemIdOutlookProperty = null;
            try
            {
                nSpace = OutlookApp.GetNamespace("MAPI");
                folder = nSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderTasks);

                // ReSharper disable PossibleInvalidCastException
                outlookItems = (folder.Items).Restrict("[Sensitivity] = 0");
                // ReSharper restore PossibleInvalidCastException

                // ReSharper disable UseObjectOrCollectionInitializer
                List<Outlook.TaskItem> outlookTasks = new List<Outlook.TaskItem>();
                // ReSharper restore UseObjectOrCollectionInitializer

                outlookTask = outlookItems.GetFirst() as Outlook.TaskItem;
                while (outlookTask != null)
                {
                    syncWithSyvatoProperty = outlookTask.UserProperties.Find("SyncWithSyvato", true);
                    syvatoItemIdOutlookProperty = outlookTask.UserProperties.Find("SyvatoItemId", true);
                    // Tasks that are flagged true but have no SyvatoItemId are collected whatever
                    // their age.
                    if (syncWithSyvatoProperty != null && syvatoItemIdOutlookProperty == null)
                    {
                        if ((syncWithSyvatoProperty.Value).ToString().ToLower() == "true")
                        {
                            outlookTasks.Add(outlookTask);
                        }
                    }
                    else if (syncWithSyvatoProperty == null && syvatoItemIdOutlookProperty == null && outlookTask.CreationTime > GlobalVariables.Settings.OutlookLastTaskSync)
                    {
                        /* [US16269]                             
                        * 1. Create new non Syvato task item
                        * 2. Synchronize it to Syvato
                        * 3. Now Edit the item to make it Syvato task item (Under item properties set sync with Syvato checkbox to checked)
                        * 4. Again SYnchronize. Now error message 'Index out of 
                        * rage.... task item not eist...' is shown.              
                        */
                        outlookTasks.Add(outlookTask);
                        // An unflagged new task is switched on and saved, so it is treated as
                        // synced from then on.
                        Task.SetTaskSyncUserProperty(outlookTask, true);

                        outlookTask.Save();

                    }
                    // A non-task element ends the walk, as in GetAllOutlookTasks.
                    outlookTask = outlookItems.GetNext() as Outlook.TaskItem;
                }

                // The finally block still runs after this return and releases the namespace,
                // folder, items and property references.
                return outlookTasks;
            }
            finally
            {
                // Only the property objects from the last iteration are still held at this point,
                // so those are the ones released.
                if (syvatoItemIdOutlookProperty != null && Marshal.IsComObject(syvatoItemIdOutlookProperty))
                    Marshal.ReleaseComObject(syvatoItemIdOutlookProperty);

                if (syncWithSyvatoProperty != null && Marshal.IsComObject(syncWithSyvatoProperty))
                    Marshal.ReleaseComObject(syncWithSyvatoProperty);

                if (outlookItems != null && Marshal.IsComObject(outlookItems))
                    Marshal.ReleaseComObject(outlookItems);

                if (folder != null && Marshal.IsComObject(folder))
                    Marshal.ReleaseComObject(folder);

                if (nSpace != null && Marshal.IsComObject(nSpace))
                    Marshal.ReleaseComObject(nSpace);
            }
        }

        /// <summary>
        /// Writes the ribbon state to the task in the active inspector. If ActiveInspector returns
        /// null, the property access throws and the catch only logs it.
        /// </summary>
        private void adxRbnChkSyncTaskSyvato_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                Outlook.Inspector inspector = OutlookApp.ActiveInspector();
                Outlook.TaskItem taskItem = inspector.CurrentItem as Outlook.TaskItem;
                if (taskItem != null)
                {
                    Task.SetTaskSyncUserProperty(taskItem, pressed);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// Writes the toolbar checkbox state to the active task. It also runs when NewInspector
        /// sets Checked programmatically.
        /// </summary>
        private void chkBoxTaskSync_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox chkBoxTask = sender as CheckBox;
                if (chkBoxTask != null)
                {
                    Outlook.Inspector inspector = OutlookApp.ActiveInspector();
                    if (inspector != null)
                    {
                        Outlook.TaskItem taskItem = inspector.CurrentItem as Outlook.TaskItem;
                        if (taskItem != null)
                        {
                            Task.SetTaskSyncUserProperty(taskItem, chkBoxTask.Checked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }


        /// <summary>
        /// Synchronizes outlook contacts with Syvato
        /// </summary>
        /// <param name="sender"></param>
        private void SyncContacts_Click(object sender)
        {
            // Contacts skip the deleted-items pass. Only the server-to-Outlook contact sync runs
            // before the completion message.
            try
            {
                SyncContactsWithSyvato();

                GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("contactsSynchronizationCompleted"));
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);

                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorSynchronizingContacts"));
            }
        }

        /// <summary>
        /// Synchronizes syvato contacts with outlook
        /// </summary>
        private void SynchronizeSyvatoContactsAndAccounts(string syncSessionId)
        {
            // Fetches the contacts and accounts changed since the last contact sync. A null result
            // skips the whole step, including the dialog for new contacts.
            DataSet contactAndAccountsToSyncDS = ContactService.GetSyvatoContactsAndAccounts(GlobalVariables.Settings.OutlookLastContactSync);

            if (contactAndAccountsToSyncDS != null)
            {
                // The server changes are applied to Outlook first.
                AddOrUpdateSyvatoContactsToOutlook(contactAndAccountsToSyncDS, syncSessionId);

                // New Outlook contacts are collected after that, which lets the dialog list them.
                List<Outlook.ContactItem> newOutlookContacts = ContactService.GetNewOutlookContacts(OutlookApp);
                if (newOutlookContacts.Count > 0)
                {

                    OutlookContactsNew outlookContactsNew = new OutlookContactsNew();
                    outlookContactsNew.OutlookContacts = newOutlookContacts;
                    // The modal dialog blocks until it is closed. Only then does the contact
                    // timestamp get saved by SyncContactsWithSyvato.
                    outlookContactsNew.ShowDialog();
                }

                newOutlookContacts = null;
            }
        }


        /// <summary>
        /// Adds or updates the syvato contacts to outlook
        /// </summary>
        /// <param name="contactAndAccountsToSyncDS">DataTable contactAndAccountsToSyncDS which contains info about contacts and accounts form syvato</param>
        private void AddOrUpdateSyvatoContactsToOutlook(DataSet contactAndAccountsToSyncDS, string syncSessionId)
        {
            // A single list of Outlook contacts is shared by both synchronization calls below.
            List<Outlook.ContactItem> outlookContacts = ContactService.GetAllOutlookContacts(OutlookApp);
            // The tables are looked up by name, so the DataSet must contain tables named
            // "Contacts" and "Clients".
            ContactService.SynchronizeContactsWithOutlook(OutlookApp, contactAndAccountsToSyncDS.Tables["Contacts"], outlookContacts, syncSessionId);
            ContactService.SynchronizeClientsWithOutlook(OutlookApp, contactAndAccountsToSyncDS.Tables["Clients"], outlookContacts, syncSessionId);
        }



        /// <summary>
        /// Synchronizes outlook contacts with Syvato
        /// </summary>
        private void SyncContactsWithSyvato()
        {
            // Suppresses object model prompts for the whole contact run and resets the setting in
            // finally.
            securityManager1.DisableOOMWarnings = true;

            try
            {
                // Decimal text of the current tick count, used as the session id for this contact
                // run.
                string syncSessionId = System.DateTime.Now.Ticks.ToString();

                SynchronizeSyvatoContactsAndAccounts(syncSessionId);                

                // Update sync time
                GlobalVariables.Settings.OutlookLastContactSync = System.DateTime.Now;
                // The contact timestamp is saved only if the synchronization and the dialog finish
                // without throwing.
                GlobalVariables.Settings.SaveSyncDates();
            }
            finally
            {
                securityManager1.DisableOOMWarnings = false;
            }
        }

        /// <summary>
        /// Writes the ribbon state to the contact in the active inspector. A null inspector throws
        /// and the error is only logged.
        /// </summary>
        private void adxChkSyncContact_OnClick(object sender, AddinExpress.MSO.IRibbonControl control, bool pressed)
        {
            try
            {
                Outlook.Inspector inspector = OutlookApp.ActiveInspector();
                Outlook.ContactItem contactItem = inspector.CurrentItem as Outlook.ContactItem;
                if (contactItem != null)
                {
                    Contact.SetSyncUserProperty(contactItem, pressed);
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// Writes the toolbar checkbox state to the active contact. It also runs when NewInspector
        /// sets Checked programmatically.
        /// </summary>
        private void chkContactSynchToSyvato_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox chkBoxContactSyncToSyvato = sender as CheckBox;
                if (chkBoxContactSyncToSyvato != null)
                {
                    Outlook.Inspector inspector = OutlookApp.ActiveInspector();
                    if (inspector != null)
                    {
                        Outlook.ContactItem contactItem = inspector.CurrentItem as Outlook.ContactItem;
                        if (contactItem != null)
                        {
                            Contact.SetSyncUserProperty(contactItem, chkBoxContactSyncToSyvato.Checked);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// Runs deletions, then calendar, tasks and contacts in that order. Each step saves its own
        /// timestamp, so if tasks fail, the calendar timestamp has already been saved and contacts
        /// are not attempted.
        /// </summary>
        private void adxCmdBtnAll_Click(object sender)
        {
            try
            {
                DeleteDeletedItemsFromSyvato();
                SyncCalendarWithSyvato();
                SyncTaskWithSyvato();
                SyncContactsWithSyvato();

                GlobalVariables.DisplayInformationMessage(GlobalVariables.TranslationBuffer.GetString("allSynchronizationCompleted"));
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);

                GlobalVariables.DisplayErrorMessage(GlobalVariables.TranslationBuffer.GetString("errorSynchronizingAll"));
            }
        }

        /// <summary>
        /// [US16438]
        /// At every synchronization of a selected folder, we should also synchronize all elements that has been 
        /// deleted from the Client.
        /// </summary>
        private void DeleteDeletedItemsFromSyvato()
        {
            // Walks the Deleted Items folder and deletes on the server every task or appointment
            // that has a SyvatoItemId above 0. Each one is then marked with IsDeletedFromSyvato so
            // later runs skip it. Errors are logged and not rethrown, and all COM references are
            // released in finally.
            Outlook.NameSpace nSpace = null;
            Outlook.MAPIFolder folder = null;
            Outlook.Items outlookItems = null;
            Outlook.UserProperty itemIdOutlookProperty = null;
            Outlook.UserProperty deletedOutlookProperty = null;

            // Turns the prompts off. The finally block turns them off again for the rest of the
            // calling method, and each later Sync* step sets the flag again itself.
            securityManager1.DisableOOMWarnings = true;

            try
            {
                nSpace = OutlookApp.GetNamespace("MAPI");
                folder = nSpace.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems);

                outlookItems = folder.Items;

                // An empty Deleted Items folder skips the walk entirely.
                if (outlookItems != null && outlookItems.Count > 0)
                {
                    object outlookItem = outlookItems.GetFirst();
                    while (outlookItem != null)
                    {
                        if (outlookItem is Outlook.TaskItem)
                        {
                            Outlook.TaskItem taskItem = outlookItem as Outlook.TaskItem;
                            if (taskItem != null && taskItem.UserProperties != null)
                            {
                                // A marker that already exists means this item was handled in an
                                // earlier run.
                                deletedOutlookProperty = taskItem.UserProperties.Find("IsDeletedFromSyvato", true);
                                if (deletedOutlookProperty == null)
                                {
                                    itemIdOutlookProperty = taskItem.UserProperties.Find("SyvatoItemId", true);
                                    if (itemIdOutlookProperty != null)
                                    {
                                        int ItemId = CommonMethods.ToIntSafe(itemIdOutlookProperty.Value, 0);
                                        // Example: a deleted task with id 42 is deleted on the
                                        // server, marked and saved. A task without an id or with
                                        // id 0 stays unmarked and is checked again on each run.
                                        if (ItemId > 0)
                                        {
                                            TaskService.DeleteTask(ItemId);
                                            // Marks the item as a yes/no property set to true and
                                            // saves it, so the server delete is not repeated.
                                            deletedOutlookProperty = taskItem.UserProperties.Add("IsDeletedFromSyvato", Outlook.OlUserPropertyType.olYesNo, false, false);
                                            deletedOutlookProperty.Value = true;
                                            taskItem.Save();
                                        }
                                    }
                                }
                            }
                        }
                        else if (outlookItem is Outlook.AppointmentItem)
                        {
                            Outlook.AppointmentItem appointmentItem = outlookItem as Outlook.AppointmentItem;
                            // Appointments follow the same rule as tasks: a marker means skip, and
                            // otherwise the server delete happens once and the item is marked.
                            deletedOutlookProperty = appointmentItem.UserProperties.Find("IsDeletedFromSyvato", true);
                            if (deletedOutlookProperty == null)
                            {
                                if (appointmentItem != null && appointmentItem.UserProperties != null)
                                {
                                    itemIdOutlookProperty = appointmentItem.UserProperties.Find("SyvatoItemId", true);
                                }
                                if (itemIdOutlookProperty != null)
                                {
                                    int ItemId = CommonMethods.ToIntSafe(itemIdOutlookProperty.Value, 0);
                                    if (ItemId > 0)
                                    {
                                        // Uses the calendar service's delete for appointments,
                                        // where tasks use the task service.
                                        CalendarService.DeleteAppointment(ItemId);
                                        deletedOutlookProperty = appointmentItem.UserProperties.Add("IsDeletedFromSyvato", Outlook.OlUserPropertyType.olYesNo, false, false);
                                        deletedOutlookProperty.Value = true;
                                        appointmentItem.Save();
                                    }
                                }
                            }
                        }
                        // Other item types in the folder are skipped and the walk continues until
                        // GetNext returns null.
                        outlookItem = outlookItems.GetNext();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so a failure here does not stop the synchronization that
                // the caller runs next.
                CommonMethods.LogError(ex);
            }
            finally
            {
                // Releases the property references that are still held. Each release is wrapped so
                // that one failure does not skip the others.
                if (itemIdOutlookProperty != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(itemIdOutlookProperty);
                    }
                    catch { }
                }
                if (deletedOutlookProperty != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(deletedOutlookProperty);
                    }
                    catch { }
                }

                if (outlookItems != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(outlookItems);
                    }
                    catch { }
                }

                if (folder != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(folder);
                    }
                    catch { }
                }

                if (nSpace != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(nSpace);
                    }
                    catch { }
                }

                // Always reached, even after a logged error.
                securityManager1.DisableOOMWarnings = false;
            }
        }


        /// <summary>
        /// Rebuilds selectedItemIdList from the explorer selection, keeping only appointments and
        /// tasks with a positive SyvatoItemId.
        /// </summary>
        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            try
            {
                selectedItemIdList.Clear();
                Outlook._Explorer explorerObj = explorer as Outlook._Explorer;
                if (explorerObj != null)
                {
                    Outlook.Selection selection = explorerObj.Selection;
                    if (selection != null)
                    {
                        // The selection is 1-based, so the loop runs from 1 to Count inclusive.
                        for (int i = 1; i <= selection.Count; i++)
                        {
                            object selectedObj = selection.Item(i);
                            if (selectedObj != null)
                            {
                                if (selectedObj is Outlook.AppointmentItem || selectedObj is Outlook.TaskItem)
                                {
                                    Outlook.UserProperty itemIdOutlookProperty = null;
                                    if (selectedObj is Outlook.AppointmentItem)
                                    {
                                        // The appointment is fetched from the selection a second
                                        // time and cast, and its user properties are checked
                                        // before the lookup.
                                        Outlook.AppointmentItem appointmentItem = selection.Item(i) as Outlook.AppointmentItem;
                                        if (appointmentItem != null && appointmentItem.UserProperties != null)
                                        {
                                            itemIdOutlookProperty = appointmentItem.UserProperties.Find("SyvatoItemId", true);
                                        }
                                    }
                                    else if (selectedObj is Outlook.TaskItem)
                                    {
                                        // Same lookup for tasks.
                                        Outlook.TaskItem taskItem = selection.Item(i) as Outlook.TaskItem;
                                        if (taskItem != null && taskItem.UserProperties != null)
                                        {
                                            itemIdOutlookProperty = taskItem.UserProperties.Find("SyvatoItemId", true);
                                        }
                                    }

                                    if (itemIdOutlookProperty != null)
                                    {
                                        // Example: a selected appointment with id 15 and a task
                                        // without the property give the list [15].
                                        int ItemId = CommonMethods.ToIntSafe(itemIdOutlookProperty.Value, 0);
                                        if (ItemId > 0)
                                        {
                                            selectedItemIdList.Add(ItemId);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        /// <summary>
        /// On activation, only appointments refresh the list. Any other item type clears it and
        /// adds nothing.
        /// </summary>
        private void adxOutlookEvents_InspectorActivate(object sender, object inspector, string folderName)
        {
            try
            {
                Outlook.Inspector inspectorObj = inspector as Outlook.Inspector;
                if (inspectorObj != null)
                {
                    if (inspectorObj.CurrentItem != null)
                    {
                        // The list is cleared only when the inspector has an item, so an empty
                        // inspector keeps the earlier selection.
                        selectedItemIdList.Clear();

                        if (inspectorObj.CurrentItem is Outlook.AppointmentItem)
                        {
                            Outlook.AppointmentItem appointmentItem = inspectorObj.CurrentItem as Outlook.AppointmentItem;
                            if (appointmentItem != null && appointmentItem.UserProperties != null)
                            {
                                Outlook.UserProperty itemIdOutlookProperty = appointmentItem.UserProperties.Find("SyvatoItemId", true);
                                if (itemIdOutlookProperty != null)
                                {
                                    int ItemId = CommonMethods.ToIntSafe(itemIdOutlookProperty.Value, 0);
                                    if (ItemId > 0)
                                    {
                                        selectedItemIdList.Add(ItemId);
                                    }
                                }
                            }
                        }                        
                    }
                }
            }
            catch (Exception ex)
            {
                CommonMethods.LogError(ex);
            }
        }

        
        /// <summary>
        /// Creates the three sinks and then connects each one to its default folder. This runs once
        /// during startup completion, and AddinBeginShutdown disposes the sinks.
        /// </summary>
        private void AddUpdateEvents()
        {
            calendarEvents = new OutlookItemsEventsForCalendar(this);
            taskEvents = new OutlookItemsEventsClassForTask(this);
            contactsEvents = new OutlookItemsEventsClassForContacts(this);

            taskEvents.ConnectTo(ADXOlDefaultFolders.olFolderTasks, true);
            calendarEvents.ConnectTo(ADXOlDefaultFolders.olFolderCalendar, true);
            contactsEvents.ConnectTo(ADXOlDefaultFolders.olFolderContacts, true);
        }
    }
}
