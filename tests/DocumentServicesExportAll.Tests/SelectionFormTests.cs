/*
 * Drives the SelectionForm as a user would: it lists the offered entries, totals their document
 * counts, counts what is checked, copies the list to the clipboard and returns the checked
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DocumentServicesClient.Models;
using Xunit;

namespace DocumentServicesExportAll.Tests
{
    /// <summary>
    /// Needs a display: run under Xvfb.
    /// </summary>
    public class SelectionFormTests
    {
        [Fact]
        public void KeepsTheCountsAndReturnsTheCheckedEntriesInListOrder()
        {
            var entries = new List<PersistedDataObject>
            {
                new PersistedRoot { Id = "firm", Name = "Firm Documents", DocumentCount = 3 },
                new PersistedClient { Id = "cl1", Name = "Acme", Code = "AC", DocumentCount = 2 },
                new PersistedClient { Id = "cl2", Name = "Brown", Code = " ", DocumentCount = 5 }
            };
            using (var form = new SelectionForm(entries))
            {
                form.Show();
                // Controls are looked up by name among the form's direct children.
                var list = (ListView)form.Controls["_list"];
                string Selected() => form.Controls["_clientsSelectedLabel"].Text + "/" + form.Controls["_documentsSelectedLabel"].Text;

                // A client shows as Name (Code); a code made only of whitespace is dropped,
                // leaving the bare name.
                Assert.Equal(new[] { "Firm Documents", "Acme (AC)", "Brown" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
                // 3 + 2 + 5 = 10 documents across all entries.
                Assert.Equal("Documents: 10", form.Controls["_documentsLabel"].Text);
                ((Button)form.Controls["_selectAllBtn"]).PerformClick();
                Assert.Equal("Selected: 3/Selected: 10", Selected());
                ((Button)form.Controls["_unselectAllBtn"]).PerformClick();
                Assert.Equal("Selected: 0/Selected: 0", Selected());
                list.Items[1].Checked = true;
                list.Items[0].Checked = true;
                // Checking the client and then the root gives two entries and 3 + 2 = 5 documents.
                Assert.Equal("Selected: 2/Selected: 5", Selected());
                ((Button)form.Controls["copyToClipboardBtn"]).PerformClick();
                // Each copied row holds the shown name, the id and the document count, separated
                // by tabs.
                Assert.Contains("Acme (AC)\tcl1\t2", Clipboard.GetText());
                ((Button)form.Controls["_exportBtn"]).PerformClick();

                // Returned in list order, not in the order the entries were checked.
                Assert.Equal(new[] { "firm", "cl1" }, form.SelectedPersistedDataObjects.Select(p => p.Id));
            }
        }
    }
}
