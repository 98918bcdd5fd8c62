/*
 * Each test gets the real add-in running inside a local Outlook.Application, talking over HTTP to
 * a SyvatoServer.Server that is loaded from seed-data.xml. The constructor starts the server,
 * writes the registry settings and resets the add-in's static state. It then starts the dialog
 * timer and connects the module. Tests then drive the add-in through Components, Folder, ItemsOf
 * and ClickMenu, and read dialog outcomes from Messages, Answer and OnDialog. Dispose undoes the
 * setup in reverse. The assembly attribute stops xUnit from running tests in parallel, because
 * every session shares the current user's registry and the add-in's static fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;
using Syvato.Client.Outlook;
using Syvato.Client.Outlook.Common;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GalvaTia.Tests
{
    /// <summary>
    /// Loads the real add-in into the Outlook stand-in the way the host program does, with its
    /// settings in the registry pointing at the Syvato server stand-in on a free loopback port.
    /// Message boxes and dialogs are answered by a Windows Forms timer while they are shown.
    /// </summary>
    public sealed class AddinSession : IDisposable
    {
        /// <summary>
        /// The add-in reads this key under HKEY_CURRENT_USER; ClearSettings removes its parent,
        /// Software\Syvato, so this key goes with it.
        /// </summary>
        public const string SettingsKey = @"Software\Syvato\OutlookClient";

        public readonly SyvatoServer.Server Server;
        public readonly Outlook.Application App;
        public readonly AddinModule Module;
        /// <summary>
        /// Holds the joined text of each dialog that CloseDialogs answered by itself, in the order
        /// the dialogs were shown.
        /// </summary>
        public readonly List<string> Messages = new List<string>();
        /// <summary>
        /// Given to every message box, and also to every other modal form while OnDialog is null.
        /// </summary>
        public DialogResult Answer = DialogResult.OK;
        public Action<Form> OnDialog;
        /// <summary>
        /// Set while an OnDialog call is posted or running, so that later ticks do not post a
        /// second call for the same form.
        /// </summary>
        private bool dialogPending;
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread even inside a modal dialog's own message
        /// loop, so it can close dialogs while the test's call that opened them is still blocked.
        /// </summary>
        private readonly System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 50 };

        public AddinSession(bool withSettings = true, string password = "syvato")
        {
            // Work posted through the current SynchronizationContext then runs on this thread's
            // message loop, which Pump drains.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed-data.xml");
            Server = new SyvatoServer.Server(seed);
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            Server.Start(prefix);

            // Cleared first so that nothing left by an earlier test remains; with withSettings
            // false the add-in starts with no key at all.
            ClearSettings();
            if (withSettings)
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    key.SetValue("Username", "mari");
                    key.SetValue("Password", password);
                    key.SetValue("ServiceUrl", prefix + "Reminder.asmx");
                    key.SetValue("ServerUrl", "");
                    key.SetValue("UiLangCode", "et-EE");
                }
            }
            // These static values outlive a session in the same process, so they are reset before
            // the new module reads them.
            GlobalVariables.Settings = null;
            GlobalVariables.ConfigActive = false;
            AddinModule.selectedItemIdList.Clear();
            OutlookConnector.GetInstance().Delegates = null;
            OutlookConnector.GetInstance().DelegateWindow = null;

            // The timer starts before OnConnection so that dialogs shown during startup are
            // answered as well.
            closer.Tick += CloseDialogs;
            closer.Start();
            App = new Outlook.Application();
            Module = new AddinModule();
            // The same order as the host program: OnConnection, then OnStartupComplete, then a
            // pump so that the startup events run.
            Module.OnConnection(App);
            Module.OnStartupComplete();
            Pump();
        }

        /// <summary>Removes the add-in's settings from the (test) registry.</summary>
        public static void ClearSettings()
        {
            // Passing false means a missing key is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Syvato", false);
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free loopback port; the listener is stopped so that
            // the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private void CloseDialogs(object sender, EventArgs e)
        {
            // Picks the last visible modal form in Application.OpenForms, so nested dialogs are
            // handled innermost first.
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            if (form == null)
            {
                return;
            }
            // A message box is recognised by its form class being nested in MessageBox; it always
            // gets Answer, even when OnDialog is set.
            if (OnDialog == null || form.GetType().DeclaringType == typeof(MessageBox))
            {
                Messages.Add(string.Join(" ", AllTexts(form)));
                // Setting DialogResult on a modal form closes it.
                form.DialogResult = Answer;
            }
            else if (!dialogPending)
            {
                // The test acts on its dialog after this tick, so that message boxes it raises are answered too.
                dialogPending = true;
                form.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        OnDialog(form);
                    }
                    finally
                    {
                        // Cleared even if OnDialog throws, so later dialogs are still handled.
                        dialogPending = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Walks depth first: the control's own Text, then any msgbox_text field, then each child.
        /// A box titled A with body B yields "A B" after joining.
        /// </summary>
        private static IEnumerable<string> AllTexts(Control control)
        {
            if (!string.IsNullOrEmpty(control.Text))
            {
                yield return control.Text;
            }
            // Mono's message box draws its text itself.
            System.Reflection.FieldInfo body = control.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            if (body != null)
            {
                yield return (string)body.GetValue(control);
            }
            foreach (Control child in control.Controls)
            {
                foreach (string text in AllTexts(child))
                {
                    yield return text;
                }
            }
        }

        /// <summary>Lets the posted Outlook events and Windows Forms messages run.</summary>
        public void Pump()
        {
            // Twenty rounds of DoEvents with a 5 ms sleep give queued events at least about 100 ms
            // to run.
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public IEnumerable<T> Components<T>()
        {
            return Module.GetContainer().Components.OfType<T>();
        }

        public Outlook.MAPIFolder Folder(Outlook.OlDefaultFolders folder)
        {
            return App.GetNamespace("MAPI").GetDefaultFolder(folder);
        }

        public List<T> ItemsOf<T>(Outlook.OlDefaultFolders folder)
        {
            Outlook.Items items = Folder(folder).Items;
            List<T> list = new List<T>();
            // Outlook collections start at 1; items that are not T are skipped.
            for (int i = 1; i <= items.Count; i++)
            {
                if (items.Item(i) is T)
                {
                    list.Add((T)items.Item(i));
                }
            }
            return list;
        }

        /// <summary>Clicks a button of a menu on one of the add-in's explorer ribbon tabs, as the user does.</summary>
        public void ClickMenu(string tabIdMso, string menuCaption, string buttonCaption)
        {
            // Single throws unless exactly one tab matches; the menu is searched two levels down,
            // through the tab's groups and then their controls.
            ADXRibbonTab tab = Components<ADXRibbonTab>().Single(t => t.IdMso == tabIdMso);
            ADXRibbonMenu menu = tab.Controls.Cast<ADXRibbonComponent>().SelectMany(g => g.Controls.Cast<ADXRibbonComponent>())
                .OfType<ADXRibbonMenu>().Single(m => m.Caption == menuCaption);
            menu.OpenMenu().OfType<ADXRibbonButton>().Single(b => b.Caption == buttonCaption).DoClick();
            Pump();
        }

        public void Dispose()
        {
            // The timer stops first so that no tick touches forms while they are being disposed.
            // OpenForms is copied with ToList because disposing a form changes that collection.
            // The server stops last, after the module has shut down.
            closer.Stop();
            Module.OnBeginShutdown();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            Server.Stop();
        }
    }
}
