/*
 * Checks e-mail registration and the sync switch on opened items by driving the add-in through an
 * AddinSession. Each test creates and saves Outlook items, selects or opens them, and pumps the
 * session. It then clicks ribbon controls found among the session's components. Finally it reads
 * three things: the server's in-memory tables, the user properties written back onto the items,
 * and the messages the session collected. Each test opens and disposes its own session.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Syvato.Client.Core;
using Xunit;

namespace GalvaTia.Tests
{
    public class MailAndInspectorTests
    {
        /// <summary>
        /// Creates and saves a mail with the given sender and subject, and a body built from the
        /// subject. When attachment is non-null, it writes a temp file of that name holding text
        /// from the subject and attaches it by value. The mail is saved before it is returned, so
        /// it can be selected and registered at once.
        /// </summary>
        private static Outlook.MailItem Mail(AddinSession s, string sender, string subject, string attachment)
        {
            Outlook.MailItem mail = (Outlook.MailItem)s.App.CreateItem(Outlook.OlItemType.olMailItem);
            mail.SenderEmailAddress = sender;
            mail.To = "mari@syvato.example";
            mail.Subject = subject;
            mail.Body = subject + ": palun vaadake üle.";
            if (attachment != null)
            {
                string path = Path.Combine(Path.GetTempPath(), attachment);
                File.WriteAllText(path, "Lisa: " + subject);
                // Position 1 and the file name as display name, so the server's Files row is
                // expected to carry exactly this name.
                mail.Attachments.Add(path, Outlook.OlAttachmentType.olByValue, 1, attachment);
            }
            mail.Save();
            return mail;
        }

        [Fact]
        public void SelectedMailsAreRegisteredUnderTheChosenProfile()
        {
            using (AddinSession s = new AddinSession())
            {
                // Only the invoice carries an attachment, so exactly one Files row is expected,
                // keyed by the invoice's email id.
                Outlook.MailItem invoice = Mail(s, "arved@pohjatuul.example", "Arve 2026-340", "arve-340.txt");
                Outlook.MailItem question = Mail(s, "kati.karu@naidis.example", "Küsimus lepingu kohta", null);
                Outlook.Explorer explorer = s.App.ActiveExplorer();
                explorer.AddToSelection(invoice);
                explorer.AddToSelection(question);
                // The session is pumped after changing the selection and before touching the
                // ribbon, as every test here does after changing Outlook state.
                s.Pump();

                // The register menu builds its buttons when opened, one per registration profile.
                // The Arved button is the profile whose id 12 both rows must carry.
                ADXRibbonMenu register = s.Components<ADXRibbonMenu>().Single(m => m.Caption == "Registreeri e-kiri");
                register.OpenMenu().OfType<ADXRibbonButton>().Single(b => b.Caption == "Arved").DoClick();

                // Sorting by email_id puts the rows in the order they were registered. The
                // assertions below expect index 0 to be the invoice and index 1 the question,
                // matching the selection order.
                DataRow[] emails = s.Server.Data.Tables["Emails"].Select("", "email_id");
                Assert.Equal(2, emails.Length);
                Assert.All(emails, e => Assert.Equal(12, e["profile_id"]));
                Assert.All(emails, e => Assert.True((bool)e["registered"]));
                Assert.Equal("arved@pohjatuul.example", emails[0]["sender_email"]);
                // The attachment's Files row is linked to the mail through item_id equal to the
                // mail's email_id.
                Assert.Equal("arve-340.txt", s.Server.Data.Tables["Files"].Select("item_id = " + emails[0]["email_id"]).Single()["file_name"]);
                // Registration writes the server's email id back onto the Outlook item as the
                // SyvatoItemId user property.
                Assert.Equal(emails[1]["email_id"], question.UserProperties.Find("SyvatoItemId", true).Value.ToIntSafe(0));
                Assert.Contains("Valitud e-kirjad on Syvatos registreeritud.", s.Messages.Last());
            }
        }

        [Fact]
        public void AMailRegisteredBeforeIsOnlyRegisteredAgainWhenTheUserAgrees()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.MailItem mail = Mail(s, "peeter.paju@syvato.example", "Lähetusaruanne", null);
                s.App.ActiveExplorer().AddToSelection(mail);
                s.Pump();
                // Found through the context menu meant for mail items in the explorer. It holds a
                // single submenu whose buttons are the profiles.
                ADXRibbonMenu contextMenu = s.Components<ADXRibbonContextMenu>()
                    .Single(c => c.ContextMenuNames.Contains("Outlook.Explorer.ContextMenuMailItem")).Controls.OfType<ADXRibbonMenu>().Single();
                contextMenu.OpenMenu().OfType<ADXRibbonButton>().Single(b => b.Caption == "Kirjavahetus").DoClick();
                // The first click registers the mail: one row.
                Assert.Single(s.Server.Data.Tables["Emails"].Rows);

                // Cancel is the answer to the question shown for a mail registered before. The
                // second click must then add no row, keep the item's registered flag, and leave
                // the already-registered notice as the last message.
                s.Answer = DialogResult.Cancel;
                contextMenu.OpenMenu().OfType<ADXRibbonButton>().Single(b => b.Caption == "Kirjavahetus").DoClick();

                Assert.Contains("E-kiri \"Lähetusaruanne\" on Syvatos juba registreeritud.", s.Messages.Last());
                Assert.Single(s.Server.Data.Tables["Emails"].Rows);
                Assert.True(mail.UserProperties.Find("RegisteredInSyvato", true).Value.ToBoolSafe(false));
            }
        }

        [Fact]
        public void RegisteringWithNoMailSelectedSaysSo()
        {
            using (AddinSession s = new AddinSession())
            {
                ADXRibbonMenu register = s.Components<ADXRibbonMenu>().Single(m => m.Caption == "Registreeri e-kiri");
                // With nothing selected, any profile button will do, so the first one is clicked.
                // The notice must then be the only message, and no row may be written.
                register.OpenMenu().OfType<ADXRibbonButton>().First().DoClick();

                Assert.Contains("Ühtegi e-kirja pole valitud.", s.Messages.Single());
                Assert.Empty(s.Server.Data.Tables["Emails"].Rows);
            }
        }

        [Fact]
        public void OpenedItemsGetTheSyncSwitchAndItsCheckBoxSetsIt()
        {
            using (AddinSession s = new AddinSession())
            {
                Outlook.TaskItem task = (Outlook.TaskItem)s.App.CreateItem(Outlook.OlItemType.olTaskItem);
                task.Subject = "Isiklik meeldetuletus";
                task.Save();
                // The task had no SyncWithSyvato property before this point; opening it in an
                // inspector is what must press the switch and set the property to true.
                Outlook.Inspector inspector = s.App.Inspectors.Add(task);
                inspector.Activate();
                s.Pump();

                // There is one checkbox per item ribbon, and the Ribbons value picks the one shown
                // in task inspectors.
                ADXRibbonCheckBox taskSwitch = s.Components<ADXRibbonCheckBox>().Single(c => c.Ribbons == ADXRibbons.msrOutlookTask);
                Assert.True(taskSwitch.Pressed);
                Assert.True(task.UserProperties.Find("SyncWithSyvato", true).Value.ToBoolSafe(false));

                // Clicking the pressed switch must write false into the same property.
                taskSwitch.DoClick();
                Assert.False(task.UserProperties.Find("SyncWithSyvato", true).Value.ToBoolSafe(true));

                Outlook.ContactItem contact = (Outlook.ContactItem)s.App.CreateItem(Outlook.OlItemType.olContactItem);
                contact.LastName = "Kask";
                contact.Save();
                // The same rule holds for contacts: opening one presses the contact ribbon's
                // switch and stores true.
                s.App.Inspectors.Add(contact).Activate();
                s.Pump();

                Assert.True(s.Components<ADXRibbonCheckBox>().Single(c => c.Ribbons == ADXRibbons.msrOutlookContact).Pressed);
                Assert.True(contact.UserProperties.Find("SyncWithSyvato", true).Value.ToBoolSafe(false));
            }
        }
    }
}
