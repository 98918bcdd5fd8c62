/*
 * Checks what starting the add-in sets up. With nothing run after the session is constructed, the
 * tests read the global settings, the ribbon built for the mail tab, the item events and the
 * collected messages. They also exercise a start with settings missing and one with a wrong
 * password.
 */
using System.Linq;
using AddinExpress.MSO;
using Syvato.Client.Core;
using Syvato.Client.Outlook;
using Xunit;

namespace GalvaTia.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartLoadsSettingsCaptionsProfilesAndConnectsItemEvents()
        {
            using (AddinSession s = new AddinSession())
            {
                Assert.Equal("mari", GlobalVariables.Settings.Username);
                Assert.Equal("et-EE", GlobalVariables.UiLanguage.Name);

                // The add-in's group is the first control on the mail tab, holding the sync
                // control and the register menu in that order.
                ADXRibbonGroup group = (ADXRibbonGroup)s.Components<ADXRibbonTab>().Single(t => t.IdMso == "TabMail").Controls[0];
                Assert.Equal("Syvato", group.Caption);
                Assert.Equal(new[] { "Sünkroniseeri", "Registreeri e-kiri" }, group.Controls.Select(c => c.Caption));
                ADXRibbonMenu register = group.Controls.OfType<ADXRibbonMenu>().Single(m => m.Dynamic);
                // The dynamic menu lists the registration profiles as buttons in the order shown.
                Assert.Equal(new[] { "Kirjavahetus", "Arved" }, register.OpenMenu().Select(c => c.Caption));

                Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)s.App.CreateItem(Outlook.OlItemType.olAppointmentItem);
                // The appointment is marked as synchronized with server id 102 before the first
                // save. The second save, with a new subject, is therefore a change to a
                // synchronized item. After pumping, the server title must follow and no message
                // may appear.
                appointment.UserProperties.Add("SyncWithSyvato", Outlook.OlUserPropertyType.olYesNo).Value = true;
                appointment.UserProperties.Add("SyvatoItemId", Outlook.OlUserPropertyType.olNumber).Value = 102;
                appointment.Save();
                appointment.Subject = "Eelarve arutelu, teine voor";
                appointment.Save();
                s.Pump();

                Assert.Equal("Eelarve arutelu, teine voor", s.Server.Data.Tables["Calendar"].Select("calendar_id = 102")[0]["title"]);
                Assert.Empty(s.Messages);
            }
        }

        [Fact]
        public void MissingSettingsAreReportedAndCreatedWhenSyvatoIsOpened()
        {
            using (AddinSession s = new AddinSession(withSettings: false))
            {
                // Without settings, loading the registration profiles already fails during start.
                Assert.Contains(s.Messages, m => m.Contains("E-kirjade registreerimise profiilide laadimine ebaõnnestus."));

                // Opening an item then reports the missing settings and creates them, so both the
                // stored settings and the global copy exist afterwards.
                RemoteEdit.OpenSyvato(3, 501, null);

                Assert.Contains(s.Messages, m => m.Contains("GalvaTia seaded puuduvad"));
                Assert.NotNull(ApplicationSettings.GetSettings());
                Assert.NotNull(GlobalVariables.Settings);

                // Settings are removed from storage and from memory and the config flag is
                // cleared, which puts ComposeURL back in the missing case. It must return an empty
                // string and report the missing settings again.
                AddinSession.ClearSettings();
                GlobalVariables.Settings = null;
                GlobalVariables.ConfigActive = false;
                s.Messages.Clear();
                Assert.Equal(string.Empty, RemoteEdit.ComposeURL(501, 3));
                Assert.Contains(s.Messages, m => m.Contains("GalvaTia seaded puuduvad"));
            }
        }

        [Fact]
        public void AWrongPasswordEndsInTheErrorMessage()
        {
            using (AddinSession s = new AddinSession(password: "vale"))
            {
                // ClickMenu takes the tab, the menu caption and the button caption. With the wrong
                // password, the calendar sync must end in its failure message and add no
                // appointment.
                s.ClickMenu("TabCalendar", "Sünkroniseeri", "Kalender");

                Assert.Contains(s.Messages, m => m.Contains("Kalendri sünkroniseerimine ebaõnnestus."));
                Assert.Empty(s.ItemsOf<Outlook.AppointmentItem>(Outlook.OlDefaultFolders.olFolderCalendar));
            }
        }
    }
}
