/*
 * Lets the user pick which persisted data objects to export. The load handler fills a checkbox
 * list whose item Tag is an index into _persistedData, the check handler keeps running client and
 * document counts, and the export click gathers the checked objects into
 * SelectedPersistedDataObjects for the caller to read after the dialog closes. Loading must stay
 * true while items are added so the check handler ignores them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using DocumentServicesClient.Models;

namespace DocumentServicesExportAll
{
    public partial class SelectionForm : Form
    {
        /// <summary>
        /// Its order must not change after load, since each list item's Tag is a position in this
        /// list.
        /// </summary>
        private readonly List<PersistedDataObject> _persistedData;
        public List<PersistedDataObject> SelectedPersistedDataObjects { get; private set; }

        public int TotalDocuments { get; set; }
        public int DocumentsSelected { get; set; }
        public int ClientsSelected { get; set; }
        public bool Loading { get; set; }

        public SelectionForm(List<PersistedDataObject> persistedData)
        {
            InitializeComponent();
            _persistedData = persistedData;
        }

        private void _exportBtn_Click(object sender, EventArgs e)
        {
            var selected = _list.CheckedItems;
            // Walks Items rather than CheckedItems so the result keeps list order; the button's
            // DialogResult of OK closes a modal form after this handler runs.
            SelectedPersistedDataObjects = new List<PersistedDataObject>(selected.Count);
            for (var j = 0; j < _list.Items.Count; j++)
            {
                var item = _list.Items[j];
                if (item.Checked)
                {
                    SelectedPersistedDataObjects.Add(_persistedData[(int)item.Tag]);
                }
            }
        }

        private void _selectAllBtn_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _list.Items.Count; i++)
            {
                _list.Items[i].Checked = true;
            }

            // Setting Checked above can also raise _list_ItemChecked, so the counts are assigned
            // outright here, replacing whatever that handler added.
            ClientsSelected = _list.Items.Count;
            DocumentsSelected = TotalDocuments;

            UpdateCountsLabel();
        }

        private void _unselectAllBtn_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _list.Items.Count; i++)
            {
                _list.Items[i].Checked = false;
            }

            ClientsSelected = 0;
            DocumentsSelected = 0;

            UpdateCountsLabel();
        }

        private void UpdateCountsLabel()
        {
            _documentsSelectedLabel.Text = $"Selected: {DocumentsSelected}";
            _clientsSelectedLabel.Text = $"Selected: {ClientsSelected}";
        }

        /// <summary>
        /// Moves the counts by one client and that object's DocumentCount per toggle; checking an
        /// object with 12 documents while 3 are selected gives 15.
        /// </summary>
        private void _list_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (Loading)
            {
                return;
            }

            var dataObject = _persistedData[(int)e.Item.Tag];
            if (e.Item.Checked)
            {
                ClientsSelected++;
                DocumentsSelected += dataObject.DocumentCount;
            }
            else
            {
                ClientsSelected--;
                DocumentsSelected -= dataObject.DocumentCount;
            }

            UpdateCountsLabel();
        }

        private void SelectionForm_Load(object sender, EventArgs e)
        {
            Loading = true;
            var i = 0;
            foreach (var dataObject in _persistedData)
            {
                var name = dataObject.Name;
                // A client named North with code N1 shows as North (N1); other objects, or a blank
                // code, show only the name.
                if (dataObject is PersistedClient client && !string.IsNullOrWhiteSpace(client.Code))
                {
                    name = name + " (" + client.Code + ")";
                }

                var item = _list.Items.Add(name);
                item.Tag = i++;
                item.SubItems.Add(new ListViewItem.ListViewSubItem(item, dataObject.DocumentCount.ToString()));

                TotalDocuments += dataObject.DocumentCount;
            }

            _documentsLabel.Text = $"Documents: {TotalDocuments}";
            _clientsLabel.Text = $"Clients: {_persistedData.Count}";

            // Nothing is checked yet, so both selection counts start at zero.
            ClientsSelected = 0;
            DocumentsSelected = 0;

            UpdateCountsLabel();
            Loading = false;
        }

        private void copyToClipboardBtn_Click(object sender, EventArgs e)
        {
            var builder = new StringBuilder()
                .AppendLine("Name\tId\tDocument Count");

            // Uses the highlighted rows if there are any, otherwise every row, whatever their
            // check state; the count column is read from the second subitem.
            var items = _list.SelectedItems.Count > 0 ? (IEnumerable)_list.SelectedItems : _list.Items;
            foreach (ListViewItem item in items)
            {
                var dataObject = _persistedData[(int)item.Tag];
                builder.AppendLine(item.Text + "\t" + dataObject.Id + "\t" + item.SubItems[1].Text);
            }

            Clipboard.SetText(builder.ToString(), TextDataFormat.Text);
        }
    }
}
