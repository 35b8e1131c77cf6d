using Obberen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace TelnoVel
{
    /// <summary>
    /// Interaction logic for ProfileImportPreviewDialog.xaml
    /// </summary>
    public partial class ProfileImportPreviewDialog : Window
    {
        ObservableCollection<HotKey> HotKeys { get; set; }

        bool selectedAnswer = false;
        /// <summary>
        /// Private; open it through Confirm.
        /// </summary>
        private ProfileImportPreviewDialog(string profile)
        {
            InitializeComponent();

            HotKeys = new ObservableCollection<HotKey>();
            // Parsed before binding, so bad Base64 or a truncated record throws out of the
            // constructor and the dialog never shows.
            loadProfile(profile);

            lstHotkeys.ItemsSource = HotKeys;



            var view = (CollectionView)CollectionViewSource.GetDefaultView(lstHotkeys.ItemsSource);
            // Grouped by each hotkey's header object, so every hotkey is its own group; the list
            // is sorted by name.
            view.GroupDescriptions.Add(new PropertyGroupDescription("ExpandHeader"));
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void loadProfile(string profile)
        {
            // Same layout as HotkeyController.Save writes, so keep this reader in step with it.
            using (var stream = new MemoryStream(Convert.FromBase64String(profile)))
            using (var reader = new BinaryReader(stream))
            {
                while (stream.Position < stream.Length)
                {
                    var key = new NiceKey((System.Windows.Forms.Keys)reader.ReadInt32());
                    var name = reader.ReadString();

                    var len = reader.ReadInt32();
                    var urls = new List<HotkeyURL>();
                    while (len-- > 0)
                    {
                        var urlName = reader.ReadString();
                        var url = reader.ReadString();

                        urls.Add(new HotkeyURL(urlName, url));
                    }

                    HotKeys.Add(new HotKey(key, name, urls.ToArray()));
                }
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing the window without a button counts as cancel.
            if (!selectedAnswer)
            {
                DialogResult = false;
            }
            base.OnClosing(e);
        }

        public static bool Confirm(string profile)
        {
            var dlg = new ProfileImportPreviewDialog(profile);
            // OnClosing sets DialogResult when no button was chosen, so Value always holds a
            // result.
            return dlg.ShowDialog().Value;
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // Set before DialogResult, because assigning DialogResult closes the window and runs
            // OnClosing.
            selectedAnswer = true;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            selectedAnswer = true;
            DialogResult = false;
        }
    }
}
