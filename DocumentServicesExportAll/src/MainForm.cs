/*
 * Runs one export from the form. Start checks the three inputs, signs in through the
 * ISessionClient from the Unity container and registers the new session there. It then hands the
 * export to IExportAllService with callbacks that move the progress bar, pick the entries and show
 * the summary. While the export runs, a timer calls the service's TimerEvent, Start stays
 * disabled, and Cancel signals the token instead of closing the form. When StartProcess completes,
 * the timer is disposed and Start is enabled again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DocumentServicesClient.Interfaces;
using DocumentServicesClient.Models;
using DocumentServicesExportAll.Services;
using DocumentServicesExportAll.Unity;
using Unity;

namespace DocumentServicesExportAll
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// The session is refreshed this often, in milliseconds, while a run goes on.
        /// </summary>
        private const double SessionRefreshInterval = 10 * 60 * 1000;

        /// <summary>
        /// Set while a run goes on; Cancel cancels it, and closes the form otherwise.
        /// </summary>
        private CancellationTokenSource _cancellation;

        public MainForm()
        {
            InitializeComponent();
        }

        private async void _startBtn_Click(object sender, EventArgs e)
        {
            // The user name and folder must hold more than white space, but a password made only
            // of spaces is accepted and sent.
            if (string.IsNullOrWhiteSpace(_userNameText.Text) || string.IsNullOrEmpty(_passwordText.Text) ||
                string.IsNullOrWhiteSpace(_exportFolderText.Text))
            {
                MessageBox.Show(this, "Enter the user name, the password and the export folder.", Text);
                return;
            }

            var container = UnityConfig.GetConfiguredContainer();
            BlueMoonSessionModel session;
            _statusLabel.Text = "Signing in...";
            try
            {
                // Any exception from the sign-in, such as a refusal, is caught below; its message
                // is shown, and the folder, the container and the buttons are left as they were.
                session = await container.Resolve<ISessionClient>().CreateSessionModel(_userNameText.Text, _passwordText.Text);
            }
            catch (Exception ex)
            {
                _statusLabel.Text = "";
                MessageBox.Show(this, ex.Message, "Sign-in failed");
                return;
            }

            // The gather is saved into the export folder, so it must be there before the run.
            Directory.CreateDirectory(_exportFolderText.Text);
            // Every client resolved from here on reads this instance, which TimerEvent refreshes.
            container.RegisterInstance(session);
            var service = container.Resolve<IExportAllService>();
            _startBtn.Enabled = false;
            _cancellation = new CancellationTokenSource();
            // Elapsed fires every 600000 ms, ten minutes, and repeats on a thread-pool thread
            // rather than the UI thread; disposing the timer at the end of the using block stops
            // it.
            using (var timer = new System.Timers.Timer(SessionRefreshInterval))
            {
                timer.Elapsed += service.TimerEvent;
                timer.Start();
                _statusLabel.Text = "Gathering folders and documents...";
                // The progress callback clamps to Maximum because ProgressBar throws on a Value
                // above it: with Maximum 40, a reported 43 shows as 40.
                await service.StartProcess(
                    value => _progressBar.Value = Math.Min(value, _progressBar.Maximum),
                    (documentCount, documentSize) =>
                    {
                        // Of the gathered count and size, only the count is used, as the bar's new
                        // Maximum and in the status text.
                        SetProgressMaximum(documentCount);
                        _statusLabel.Text = $"Exporting {documentCount} documents...";
                    },
                    SelectEntries,
                    ShowSummary,
                    _exportFolderText.Text,
                    _cancellation.Token,
                    _foldersWithDocumentsOnlyCheck.Checked,
                    SetProgressMaximum);
            }
            _cancellation = null;
            _startBtn.Enabled = true;
        }

        private void SetProgressMaximum(int maximum)
        {
            // Value goes back to 0 before Maximum changes, so each new count starts on an empty
            // bar.
            _progressBar.Value = 0;
            _progressBar.Maximum = maximum;
        }

        /// <summary>
        /// Lists the root folders, then the clients; closing the form otherwise than with Export
        /// selects nothing.
        /// </summary>
        private List<PersistedDataObject> SelectEntries(PersistedData persistedData)
        {
            var entries = persistedData.RootFolders.Cast<PersistedDataObject>().Concat(persistedData.Clients).ToList();
            // A form shown with ShowDialog is hidden, not disposed, when it closes, so the using
            // block disposes it.
            using (var selectionForm = new SelectionForm(entries))
            {
                return selectionForm.ShowDialog(this) == DialogResult.OK
                    ? selectionForm.SelectedPersistedDataObjects
                    : new List<PersistedDataObject>();
            }
        }

        private void ShowSummary(List<KeyValuePair<PersistedDataObject, int>> containersWithDocumentsNotExported, string logPath)
        {
            var summary = new StringBuilder();
            // Containers A with 3 and B with 1 documents not exported give "Documents not
            // exported:", "A: 3", "B: 1", a blank line, then "Log: " and the path.
            summary.AppendLine(containersWithDocumentsNotExported.Count == 0 ? "All documents were exported." : "Documents not exported:");
            foreach (var entry in containersWithDocumentsNotExported)
            {
                summary.AppendLine($"{entry.Key.Name}: {entry.Value}");
            }
            summary.AppendLine().Append("Log: ").Append(logPath);
            _statusLabel.Text = "Done";
            MessageBox.Show(this, summary.ToString(), Text);
        }

        private void _cancelBtn_Click(object sender, EventArgs e)
        {
            // This is also so during sign-in, before Start creates the source, so Cancel then
            // closes the form.
            if (_cancellation == null)
            {
                Close();
                return;
            }
            // Cancel only signals the token; StartProcess decides when to stop, and Start is
            // enabled again once it returns.
            _cancellation.Cancel();
            _statusLabel.Text = "Cancelling...";
        }
    }
}
