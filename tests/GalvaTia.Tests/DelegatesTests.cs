/*
 * Each test opens the Tasks folder in an AddinSession, finds the add-in's navigation and task
 * forms through their ADXOlFormsCollectionItem components, and works the link labels and grid
 * cells. It does this by invoking their protected OnLinkClicked and OnCellClick methods through
 * reflection. Results are checked in three places: the link texts, the grid rows and the server's
 * Delegations table. Each ClickLink call pumps messages and then reads the grid on the tasks form
 * again, so later steps see the counts and rows left by earlier actions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.OL;
using Syvato.Client.Core;
using Xunit;

namespace GalvaTia.Tests
{
    /// <summary>The delegated-tasks pane in the Tasks folder's To-Do bar and the grid of tasks it opens.</summary>
    public class DelegatesTests
    {
        private static Form FormOf(AddinSession s, string className)
        {
            // EndsWith lets a class name without its namespace match; Single requires exactly one
            // such form item.
            return s.Components<ADXOlFormsCollectionItem>().Single(i => i.FormClassName.EndsWith(className)).GetCurrentForm();
        }

        private static T Named<T>(Control root, string name) where T : Control
        {
            // Searches all nested controls; exactly one control may carry the name.
            return (T)root.Controls.Find(name, true).Single();
        }

        private static AddinSession OpenTasksFolder()
        {
            AddinSession s = new AddinSession();
            // Switching the explorer to the Tasks folder is what brings up the pane; the pump lets
            // the folder-change events run.
            s.App.ActiveExplorer().CurrentFolder = s.Folder(Outlook.OlDefaultFolders.olFolderTasks);
            s.Pump();
            return s;
        }

        private static DataGridView ClickLink(AddinSession s, string link)
        {
            LinkLabel label = Named<LinkLabel>(FormOf(s, "NavigationForm"), link);
            // Raises the click for the label's first link, the same event a user's click raises.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
            s.Pump();
            return SyncTests.Find<DataGridView>(FormOf(s, "TasksForm"));
        }

        /// <summary>Clicks a cell of the task's row; returns what the click threw to the host, if anything.</summary>
        private static System.Exception ClickCell(AddinSession s, DataGridView grid, string column, int taskId)
        {
            // The row is found by its Task_ID value; a task that is missing or listed twice makes
            // Single throw.
            int row = grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["Task_ID"].Value.ToIntSafe(0) == taskId).Index;
            try
            {
                typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns[column].Index, row) });
                return null;
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps an exception thrown by the click, so the inner exception is
                // returned, and a test asserting null means the click threw nothing.
                return e.InnerException;
            }
            finally
            {
                s.Pump();
            }
        }

        private static List<string> Column(DataGridView grid, string column)
        {
            // Every cell in the column must hold a value, because ToString is called on each one.
            return grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).ToList();
        }

        [Fact]
        public void ThePaneCountsTheDelegatedTasksAndEachLinkShowsItsPurpose()
        {
            using (AddinSession s = OpenTasksFolder())
            {
                Form navigation = FormOf(s, "NavigationForm");
                Assert.True(navigation.Visible);
                // The four purpose links count 2, 1, 1 and 1, which adds up to 5, while linkAll
                // shows 6.
                Assert.Equal("Kõik (6)", Named<LinkLabel>(navigation, "linkAll").Text);
                Assert.Equal("Kooskõlastamiseks (2)", Named<LinkLabel>(navigation, "linkApproval").Text);
                Assert.Equal("Täitmiseks (1)", Named<LinkLabel>(navigation, "linkExecution").Text);
                Assert.Equal("Teadmiseks (1)", Named<LinkLabel>(navigation, "linkNotice").Text);
                Assert.Equal("Allkirjastamiseks (1)", Named<LinkLabel>(navigation, "linkSigning").Text);

                Assert.Equal(new[] { "Kooskõlasta", "Kooskõlasta" }, Column(ClickLink(s, "linkApproval"), "Approval"));
                Assert.True(FormOf(s, "TasksForm").Visible);
                Assert.Equal(new[] { "Märgi tehtuks" }, Column(ClickLink(s, "linkExecution"), "Approval"));
                Assert.Equal(new[] { "Teadmiseks: uus dokumendihalduse kord" }, Column(ClickLink(s, "linkNotice"), "Work"));
                Assert.Equal(new[] { "Allkirjasta" }, Column(ClickLink(s, "linkSigning"), "Approval"));
                DataGridView all = ClickLink(s, "linkAll");
                Assert.Equal(6, all.Rows.Count);
                Assert.Equal("Märgi tehtuks", all.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["Task_ID"].Value.ToIntSafe(0) == 606).Cells["Approval"].Value);
                Assert.All(Column(all, "Object"), o => Assert.Equal("Vaata", o));
            }
        }

        [Fact]
        public void TasksAreApprovedMarkedDoneAndTheirFilesDownloaded()
        {
            using (AddinSession s = OpenTasksFolder())
            {
                bool chooseState = false;
                // On its first call the handler only presses OK, which brings up a message box
                // containing "Vali olek."; the timer answers it and records it in Messages. On the
                // next tick the same dialog is still open, so the handler picks the first state,
                // types the comment and presses OK again.
                s.OnDialog = form =>
                {
                    if (chooseState)
                    {
                        SyncTests.Find<ComboBox>(form).SelectedIndex = 0;
                        SyncTests.Find<TextBox>(form).Text = "Sobib, allkirjastan homme.";
                    }
                    chooseState = true;
                    form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                };

                DataGridView approval = ClickLink(s, "linkApproval");
                Assert.Null(ClickCell(s, approval, "Approval", 601));

                Assert.Contains("Vali olek.", s.Messages.Single());
                // Checked against the server's own table: after the dialog, task 601 has done set,
                // state_id 21 and the typed comment.
                System.Data.DataRow approved = s.Server.Data.Tables["Delegations"].Select("Task_ID = 601").Single();
                Assert.True((bool)approved["done"]);
                Assert.Equal(21, approved["state_id"]);
                Assert.Equal("Sobib, allkirjastan homme.", approved["comment"]);
                // Only 602 is left in the approval grid once 601 is done.
                Assert.Equal(new[] { 602 }, approval.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Task_ID"].Value.ToIntSafe(0)));

                DataGridView execution = ClickLink(s, "linkExecution");
                Assert.Null(ClickCell(s, execution, "Approval", 603));
                Assert.True((bool)s.Server.Data.Tables["Delegations"].Select("Task_ID = 603").Single()["done"]);
                Assert.Equal(0, execution.Rows.Count);
                // The total falls from 6 to 4 after tasks 601 and 603 are done.
                Assert.Equal("Kõik (4)", Named<LinkLabel>(FormOf(s, "NavigationForm"), "linkAll").Text);

                string downloaded = Path.Combine(ApplicationSettings.TempDirectory, "dokumendihalduse-kord.txt");
                if (File.Exists(downloaded))
                {
                    // The attributes are reset first because File.Delete fails on a read-only
                    // file.
                    File.SetAttributes(downloaded, FileAttributes.Normal);
                    File.Delete(downloaded);
                }
                // Opening the file with the desktop's program fails under Mono (see README); the download itself is done.
                ClickCell(s, ClickLink(s, "linkNotice"), "HlFile", 604);
                // The file's content proves the download took place, whatever the click itself
                // returned.
                Assert.StartsWith("Dokumendihalduse kord", File.ReadAllText(downloaded));
            }
        }
    }
}
