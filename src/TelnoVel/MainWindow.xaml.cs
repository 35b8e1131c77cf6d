/*
 * Runs the main window of a hotkey tool: the user picks websites from categories, search results
 * or custom searches into an edit list, gives them a key and a name, and the HotkeyController
 * stores the resulting HotKey and saves it to the current profile file. Several fields carry state
 * between handlers: editingHotkey is non-null while an existing hotkey is being edited,
 * selectedHotkey is set by right-clicks, lastSavedProfile is the path every save writes to, and
 * SiteEditList keeps a "Remove All" entry at index 0 that the validation counts on. The
 * constructor fills the key list and binds menus and views before it loads the last profile, and
 * it adds custom searches last, into the final category. Side panels open and close through
 * changeMenuState. The window minimizes to a tray icon and comes back on a double tilde, a tray
 * click or a window message.
 */
using MoreLinq;
using Obberen;
using Obberen.Core;
using Obberen.Util;
using TelnoVel.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace TelnoVel
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor so the static WndProc can reach the window instance.
        /// </summary>
        public static Window Instance { get; private set; }

        /// <summary>
        /// Global keyboard hook, handed to the HotkeyController that turns key presses into hotkey
        /// actions and the DoubleTilde event.
        /// </summary>
        private global::Util.GlobalKeyboardHook keyboardHook;
        private HotkeyController hotKeyController;
        /// <summary>
        /// Non-null only between beginEdit and endEdit or cancelEdit. Saving, the right-click menus
        /// and checkFields all branch on it.
        /// </summary>
        private HotKey editingHotkey = null;
        /// <summary>
        /// Set by the right-click handlers, then read by beginEdit (to edit) and handleHotkeyRemove
        /// (to delete).
        /// </summary>
        private HotKey selectedHotkey = null;
        /// <summary>
        /// Background colour in normal mode. endEdit and cancelEdit restore it.
        /// </summary>
        private Color bgColor = Colors.Transparent;
        /// <summary>
        /// Background colour shown while editingHotkey is set, so edit mode can be seen.
        /// </summary>
        private Color bgEditColor = Colors.Pink;

        /// <summary>
        /// Compared in changeMenuState, so clicking the icon of the open panel closes it instead of
        /// reopening it.
        /// </summary>
        private MenuState currentMenuState = MenuState.None;
        /// <summary>
        /// Indexed by MenuState values 0 to 5: one side-bar image for each panel plus one for None.
        /// </summary>
        private BitmapImage[] menuStates;
        /// <summary>
        /// Indexed by MenuState values 0 to 4. None has no panel, so this array is one shorter than
        /// menuStates.
        /// </summary>
        private Panel[] slideMenus;
        /// <summary>
        /// The open slide panel, or null when none is open.
        /// </summary>
        private Panel currentMenu;

        private ContextMenu itemMenu;
        private ContextMenu generalMenu;
        private ContextMenu editMenu;
        private ContextMenu customSearchMenu;

        private System.Windows.Forms.NotifyIcon trayIcon;

        /// <summary>
        /// Path of the current profile. saveProfile writes here, and the load, default and
        /// new-profile paths set it.
        /// </summary>
        private string lastSavedProfile;
        /// <summary>
        /// The FadeOut Completed handler that is still pending. It is kept so a new fade-in can
        /// detach it before it drops TildeHelp back behind other elements.
        /// </summary>
        private EventHandler tildeFadeOutHandler = null;
        private bool disableEventCalled = false;
        /// <summary>
        /// Guards TildeHelp so repeated mouse-down or leave events do not restart the same
        /// animation.
        /// </summary>
        private bool tildeHelpVisible = false;
        /// <summary>
        /// True while a slide panel is shown. ClickOutMenu acts only when it is set.
        /// </summary>
        private bool insideMenu = false;
        /// <summary>
        /// Set when the App reports a hotkey state change, so the Checked/Unchecked event raised by
        /// syncing xDisableHotkeys clears the flag instead of writing the value back and showing
        /// the dialog.
        /// </summary>
        private bool tildeEscTriggered = false;
        /// <summary>
        /// Tick count (100 ns units) before which a click outside an open panel is ignored.
        /// ShowHideMenu sets it to now plus 1,000,000 ticks (0.1 s).
        /// </summary>
        private long menuCloseWaitTime;

        internal ObservableCollection<Profile> Profiles { set; get; }
        internal ObservableCollection<SelectCategory> CategoryList { get; set; }
        internal ObservableCollection<HotkeyCategory> SiteEditList { get; set; }
        internal ObservableCollection<HotkeyCategory> CustomSearches { get; set; }
        internal ObservableCollection<Tutorial> Tutorials { set; get; }

        public MainWindow()
        {
            InitializeComponent();
            
            Updater.Check();
            
            Instance = this;
            // Locks the width to the value from the XAML, so only the height can be resized.
            MinWidth = MaxWidth = Width;
            keyboardHook = new global::Util.GlobalKeyboardHook();

            hotKeyController = new HotkeyController(keyboardHook);
            // A double tilde toggles the window between minimized and normal (see
            // hotKeyController_DoubleTilde).
            hotKeyController.DoubleTilde += hotKeyController_DoubleTilde;

            Profiles = new ObservableCollection<Profile>();
            SiteEditList = new ObservableCollection<HotkeyCategory>();
            // CategoryList's last entry is later filled with the custom searches by
            // updateCustomSearches.
            CategoryList = new ObservableCollection<SelectCategory>(HotkeyCategories.BuildCategories());
            Tutorials = Tutorial.BuildTutorials();
            CustomSearches = new ObservableCollection<HotkeyCategory>();

            // A failure to read the file history is logged, and start-up goes on.
            try
            {
                FileHistory.Load();
            }
            catch(Exception ex)
            {
                CrashLog.WriteLog(ex);
            }
            
            // Fills cbKeys from Utilities.GetKeys(). The save and edit paths later index that same
            // list with cbKeys.SelectedIndex, so it has to be filled first.
            initSettings();

            initConextMenus();
            initSlideMenu();
            
            // Binds the lists, then clears the edit fields, which puts the "Remove All" entry into
            // SiteEditList.
            initViews();
            createTrayIcon();
            // Copies FileHistory.History into Profiles, sorted by file name.
            refreshProfiles();
            // Loads the profile path stored in the registry, or the default profile.
            loadLastSaved();
            // Runs after initViews, so the lists it refreshes are already bound.
            LoadCustomCategories();

            Activate();
            // MainWindow_Loaded may minimize the window again when start-up settings ask for it.
            WindowState = WindowState.Normal;

            // Keeps the "disable hotkeys" checkbox in step with changes made elsewhere in the App.
            App.HotKeyStateChanged += App_HotKeyStateChanged;
            Loaded += MainWindow_Loaded;
        }

        private void App_HotKeyStateChanged(object sender, EventArgs e)
        {
            // Set before IsChecked changes, so the handler that the change fires skips its own
            // side effects.
            tildeEscTriggered = true;
            xDisableHotkeys.IsChecked = HotkeyController.DisableHotkeys;
        }

        /// <summary>
        /// Closes the open slide panel on a click outside it. Clicks within 0.1 s of opening are
        /// ignored, so a click that arrives right after opening does not close the panel at once.
        /// </summary>
        private void ClickOutMenu(object sender, MouseButtonEventArgs e)
        {
            if (insideMenu)
            {
                if(DateTime.Now.Ticks > menuCloseWaitTime)
                {
                    closeMenu();
                }
            }
        }

        /// <summary>
        /// Starts minimized only when start with Windows, start minimized and a launch at start-up
        /// are all true.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if(StartupManager.IsStartupEnabled() && StartupManager.IsStartMinimizedEnabled() && StartupManager.IsStartupLaunched())
            {
                WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Opens whatever string sits in the clicked TextBlock's Tag through the shell. Tag must be
        /// set, or ToString fails.
        /// </summary>
        private void HelpEntry_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tb = (TextBlock)sender;
            System.Diagnostics.Process.Start(tb.Tag.ToString());
        }

        /// <summary>
        /// Opens a fixed social page in the default browser through the shell. The two handlers
        /// below work the same way.
        /// </summary>
        private void TwitterClicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://twitter.com/ExampleAccount");
        }

        private void YouTubeClicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID");
        }

        private void FacebookClicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("https://www.facebook.com/ExamplePage");
        }

        /// <summary>
        /// Attached to the edit context menu. hkCancelEdit is the only item it acts on.
        /// </summary>
        private void miEdit_Click(object sender, RoutedEventArgs e)
        {
            // The handler sits on the ContextMenu through AddHandler, so e.Source is the MenuItem
            // that was clicked.
            MenuItem mi = e.Source as MenuItem;

            switch (mi.Name)
            {
                case "hkCancelEdit":
                    cancelEdit();
                    break;
            }
        }

        /// <summary>
        /// Shared by the item and general context menus. Paired names such as hkClear and hkClear2
        /// come from the two menus and map to the same action.
        /// </summary>
        private void mi_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = e.Source as MenuItem;

            switch (mi.Name)
            {
                case "hkEdit":
                    beginEdit();
                    break;
                case "hkRemove":
                    handleHotkeyRemove();
                    break;
                case "hkClear":
                case "hkClear2":
                    handleHotkeyClear();
                    break;
                case "hkCollaspeAll":
                case "hkCollaspeAll2":
                    handleCollaspe(false);
                    break;
                case "hkExpandAll":
                case "hkExpandAll2":
                    handleCollaspe(true);
                    break;
            }
        }

        /// <summary>
        /// Handles the custom-search context menu: removes the selected search, or all of them,
        /// along with any entry of the same name in the edit list, then refreshes and saves the
        /// file.
        /// </summary>
        private void miCustomSearch_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = e.Source as MenuItem;

            switch (mi.Name)
            {
                case "miRemove":
                    if(lstCustomSearches.SelectedItem != null)
                    {
                        if(MessageBox.Show("Are you sure you want to remove this custom search?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            HotkeyCategory hc = (HotkeyCategory)lstCustomSearches.SelectedItem;
                            // Only the first edit-list entry with the same name is removed. The
                            // break is needed because removing from the collection during foreach
                            // would break the enumerator.
                            foreach (var item in SiteEditList)
                            {
                                if (item.Name == hc.Name)
                                {
                                    
                                    SiteEditList.Remove(item);
                                    break;
                                }
                            }
                            CustomSearches.Remove(hc);
                            updateCustomSearches();
                            updateItemsSource(lstSiteEdit.ItemsSource);
                            SaveCustomCategories();
                        }
                    }
                    break;
                case "miClear":
                    if(MessageBox.Show("Are you sure you want to remove ALL custom searches?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Removes searches one at a time from the front, each together with its
                        // matching edit-list entry.
                        while(CustomSearches.Count > 0)
                        {
                            HotkeyCategory hc = CustomSearches[0];
                            foreach(var item in SiteEditList)
                            {
                                if(item.Name == hc.Name)
                                {
                                    SiteEditList.Remove(item);
                                    break;
                                }
                            }
                            CustomSearches.RemoveAt(0);
                        }
                        CustomSearches.Clear();
                        updateCustomSearches();
                        // Saving an empty list writes an empty file, which loads back as zero
                        // custom searches.
                        SaveCustomCategories();
                    }
                    break;
            }
        }

        /// <summary>
        /// Chooses the context menu from what lies under the cursor. A hit whose parent sits inside
        /// an Expander is a group header. Its hotkey comes from the header DockPanel's Tag, and the
        /// item menu opens, or the edit menu in edit mode. Any other hit opens the general menu.
        /// </summary>
        private void lstHotkeys_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            string menuName = "GeneralContextMenu";
            Point hitTest = e.GetPosition(lstHotkeys);
            FrameworkElement element = (FrameworkElement)System.Windows.Media.VisualTreeHelper.HitTest(lstHotkeys, hitTest).VisualHit;
            FrameworkElement parent = (FrameworkElement)element.Parent;
            if (parent != null && parent.Parent is Expander)
            {
                if (editingHotkey == null)
                {
                    Expander ep = (Expander)parent.Parent;
                    DockPanel dp = (DockPanel)ep.Header;
                    selectedHotkey = ((ExpanderHeader)dp.Tag).HotkeyInstance;
                    menuName = "ItemContextMenu";
                }
                else
                {
                    menuName = "EditContextMenu";
                }
            }
            // All three menus are resources of lstHotkeys. The menu is placed at the element that
            // was hit.
            ContextMenu cm = (ContextMenu)lstHotkeys.Resources[menuName];
            cm.PlacementTarget = element;
            cm.IsOpen = true;
        }

        /// <summary>
        /// Add Websites & Hotkeys to Edit Box & List
        /// </summary>
        private void addToEdit(HotkeyCategory hc)
        {
            if (SiteEditList.Where(x => x.Name == hc.Name).FirstOrDefault() == null)
            {
                SiteEditList.Add(hc);
                lstSiteEdit.ScrollIntoView(hc);
            }
        }

        /// <summary>
        /// The site list works as a list of buttons: picking an item adds it, and SelectedIndex is
        /// reset to -1. That reset fires this handler again, and the -1 check ignores it.
        /// </summary>
        private void SiteSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstSiteSelect.SelectedIndex != -1)
            {
                HotkeyCategory hc = (HotkeyCategory)lstSiteSelect.SelectedItem;
                if (hc.Name != "Add All")
                {
                    addToEdit(hc);
                }
                else
                {
                    // "Add All" takes every entry of the selected category. With no category
                    // selected, the handler returns without adding anything.
                    SelectCategory sel = (SelectCategory)lstCategorySelect.SelectedItem;
                    if(sel == null)
                    {
                        return;
                    }
                    foreach (var item in sel.Categories)
                    {
                        addToEdit(item);
                    }
                }
                // Puts "Remove All" back at index 0 if it is missing.
                updateEditList();
                lstSiteSelect.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Clicking an entry removes it. Clicking the "Remove All" entry clears the list, and
        /// updateEditList puts "Remove All" back at the top.
        /// </summary>
        private void SiteEdit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstSiteEdit.SelectedIndex != -1)
            {
                HotkeyCategory hc = (HotkeyCategory)lstSiteEdit.SelectedItem;
                if(hc.Name != "Remove All")
                {
                    SiteEditList.Remove(hc);
                }
                else
                {
                    SiteEditList.Clear();
                }
                updateEditList();
            }
        }

        /// <summary>
        /// Toggled by a double tilde. Restoring brings the window to the front.
        /// </summary>
        private void hotKeyController_DoubleTilde(object sender, EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
                Activate();
                // Setting Topmost and clearing it at once raises the window above others without
                // pinning it there.
                Topmost = true;
                Topmost = false;
            }
            else
            {
                WindowState = WindowState.Minimized;
            }
        }

        /// <summary>
        /// Case-insensitive prefix search over every category except "Most Popular". The matches
        /// are made distinct by name, sorted, and given an "Add All" row on top.
        /// </summary>
        private void txtSearchSites_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txtSearchSites.Text.Length > 0)
            {
                string searchQuery = txtSearchSites.Text.ToLower();
                ObservableCollection<HotkeyCategory> searchResults = new ObservableCollection<HotkeyCategory>();
                foreach (var x in CategoryList)
                {
                    if (x.Name != "Most Popular")
                    {
                        foreach (var y in x.Categories)
                        {
                            if (y.Name.ToLower().StartsWith(searchQuery))
                            {
                                searchResults.Add(y);
                            }
                        }
                    }
                }
                // For example, "ne" matching a "News" site in two categories leaves one "News" row
                // after DistinctBy.
                searchResults = new ObservableCollection<HotkeyCategory>(searchResults.DistinctBy(x => x.Name).OrderBy(x => x.Name).ToList());
                searchResults.Insert(0, new HotkeyCategory("Add All", string.Empty));
                lstSiteSelect.ItemsSource = searchResults;
            }
            else
            {
                // With empty text the category list comes back and the site list is emptied until
                // a category is picked.
                lstCategorySelect.ItemsSource = CategoryList;
                lstSiteSelect.ItemsSource = null;
            }
        }

        /// <summary>
        /// Clearing the text fires txtSearchSites_TextChanged, which restores the lists.
        /// </summary>
        private void ClearSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (txtSearchSites.Text.Length > 0)
            {
                txtSearchSites.Text = string.Empty;
            }
        }

        private void lstProfiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstProfiles.SelectedItem != null)
            {
                Profile p = lstProfiles.SelectedItem as Profile;
                loadProfile(p);
            }
        }

        /// <summary>
        /// When checkFields passes, this either creates a new hotkey from the fields or, in edit
        /// mode, writes the fields into the edited hotkey. Both paths then save to
        /// lastSavedProfile.
        /// </summary>
        private void btnSaveHotkey_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (checkFields())
            {
                if (editingHotkey == null)
                {
                    List<HotkeyURL> urls = new List<HotkeyURL>();
                    foreach (var item in SiteEditList)
                    {
                        // Skips the "Remove All" entry, which is not a real site.
                        if (item.Name != "Remove All")
                        {
                            urls.Add(new HotkeyURL(item.Name, item.URL));
                        }
                    }
                    // cbKeys was filled from this same GetKeys() list in initSettings, so
                    // SelectedIndex indexes it directly.
                    System.Windows.Forms.Keys selectedKeys = Utilities.GetKeys()[cbKeys.SelectedIndex];
                    HotKey hk = new HotKey(new NiceKey(selectedKeys), txtHotKeyName.Text, urls.ToArray());
                    hotKeyController.Add(hk);
                    saveProfile();
                    clearHotkeyFields();
                    HotkeyMessageBox.Show(hk);
                }
                else
                {
                    endEdit();
                    saveProfile();
                }
            }
        }

        /// <summary>
        /// Fades in the TildeHelp overlay and lifts it to z-index 1.
        /// </summary>
        private void TildeHelp_MouseDown(object sender, MouseEventArgs e)
        {
            if (!tildeHelpVisible)
            {
                tildeHelpVisible = true;
                Storyboard sbShow = (Storyboard)Resources["FadeIn"];
                Storyboard sbHide = (Storyboard)Resources["FadeOut"];
                // Detaches a fade-out handler still pending from an earlier leave, so it cannot
                // send the overlay back to z-index -1 after the fade-in.
                if(tildeFadeOutHandler != null)
                {
                    sbHide.Completed -= tildeFadeOutHandler;
                }
                Panel.SetZIndex(TildeHelp, 1);
                sbShow.Begin(TildeHelp);
            }
        }

        /// <summary>
        /// Fades the overlay out. Once the fade ends, the handler drops it behind other elements
        /// and removes itself.
        /// </summary>
        private void TildeHelp_MouseLeave(object sender, MouseEventArgs e)
        {
            if (tildeHelpVisible)
            {
                tildeHelpVisible = false;
                Storyboard sbHide = (Storyboard)Resources["FadeOut"];
                // The lambda detaches itself and clears the field, so the storyboard holds at most
                // one such handler.
                tildeFadeOutHandler = new EventHandler((s, ee) =>
                {
                    Panel.SetZIndex(TildeHelp, -1);
                    sbHide.Completed -= tildeFadeOutHandler;
                    tildeFadeOutHandler = null;
                });
                sbHide.Completed += tildeFadeOutHandler;
                sbHide.Begin(TildeHelp);
            }
        }

        /// <summary>
        /// Adds a custom search when both fields are filled and the URL contains %search% in any
        /// letter case. For example, a URL ending in "?q=%SEARCH%" passes.
        /// </summary>
        private void btnAddCustomSearch_Click(object sender, RoutedEventArgs e)
        {
            if(string.IsNullOrEmpty(txtCustomSearchName.Text) || string.IsNullOrEmpty(txtCustomSearchURL.Text))
            {
                MessageBox.Show("Please fill in all custom search fields.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else if(!txtCustomSearchURL.Text.ToLower().Contains("%search%"))
            {
                MessageBox.Show("Custom search URL must contain %SEARCH%.\nSee instructions below for details.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // Saves before refreshing the lists. SaveCustomCategories refreshes them as well.
                CustomSearches.Add(new HotkeyCategory(txtCustomSearchName.Text, txtCustomSearchURL.Text));
                SaveCustomCategories();
                updateCustomSearches();
                txtCustomSearchName.Clear();
                txtCustomSearchURL.Clear();
            }
        }

        /// <summary>
        /// Also serves as the Unchecked handler. Unchecking start with Windows unchecks and
        /// disables start minimized, which fires xStartMinimized_Unchecked and stores false.
        /// </summary>
        private void xStartWithWindows_Checked(object sender, RoutedEventArgs e)
        {
            StartupManager.SetStartup(xStartWithWindows.IsChecked.GetValueOrDefault());
            xStartMinimized.IsEnabled = xStartWithWindows.IsChecked.GetValueOrDefault();
            if (!xStartWithWindows.IsChecked.GetValueOrDefault())
            {
                xStartMinimized.IsChecked = false;
                xStartMinimized.IsEnabled = false;
            }
        }

        private void xStartMinimized_Checked(object sender, RoutedEventArgs e)
        {
            StartupManager.SetStartMinimzed(xStartMinimized.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Writes the checkbox to HotkeyController.DisableHotkeys unless an App-driven change set
        /// tildeEscTriggered. In that case it only clears the flag.
        /// </summary>
        private void xDisableHotkeys_Checked(object sender, RoutedEventArgs e)
        {
            if(!tildeEscTriggered)
            {
                if(!disableEventCalled)
                {
                    HotkeyController.DisableHotkeys = xDisableHotkeys.IsChecked.GetValueOrDefault();
                    if(HotkeyController.DisableHotkeys)
                    {
                        MessageBox.Show("All Hotkeys will be disabled until this is unchecked.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                else
                {
                    disableEventCalled = false;
                }
            }
            else
            {
                tildeEscTriggered = false;
            }
        }

        private void xDisableAutoCopy_Checked(object sender, RoutedEventArgs e)
        {
            // The box means "disable". The stored AutoCopy value is inverted: checked writes "0"
            // and unchecked writes "1".
            RegistryManager.Write("AutoCopy", (!xDisableAutoCopy.IsChecked.GetValueOrDefault()) ? "1" : "0");
        }

        /// <summary>
        /// The Checked handlers read IsChecked rather than their arguments, so each Unchecked
        /// handler forwards with null arguments.
        /// </summary>
        private void xStartWithWindows_Unchecked(object sender, RoutedEventArgs e)
        {
            xStartWithWindows_Checked(null, null);
        }

        private void xStartMinimized_Unchecked(object sender, RoutedEventArgs e)
        {
            xStartMinimized_Checked(null, null);
        }

        private void xDisableHotkeys_Unchecked(object sender, RoutedEventArgs e)
        {
            xDisableHotkeys_Checked(null, null);
        }

        private void xDisableAutoCopy_Unchecked(object sender, RoutedEventArgs e)
        {
            xDisableAutoCopy_Checked(null, null);
        }

        private void btnCreateNewProfile_Click(object sender, RoutedEventArgs e)
        {
            createNewProfile();
        }

        private void btnLoadProfile_Click(object sender, RoutedEventArgs e)
        {
            handleLoad();
        }

        private void CustomSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeMenuState(MenuState.CustomSearch);
        }

        private void Share_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeMenuState(MenuState.Share);
        }

        private void Profiles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeMenuState(MenuState.Profiles);
        }

        private void Settings_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeMenuState(MenuState.Settings);
        }

        private void Help_MouseDown(object sender, MouseButtonEventArgs e)
        {
            changeMenuState(MenuState.Help);
        }

        /// <summary>
        /// DragMove throws unless the left button is down, so it is called only then.
        /// </summary>
        private void DragBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void ExitButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Switches to a bordered style before minimizing. OnStateChanged sets None while
        /// minimized, and OnActivated puts None back after a restore.
        /// </summary>
        private void MinButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowStyle = WindowStyle.SingleBorderWindow;
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// After a view refresh the expanders are new objects. This expands each one whose header
        /// has Opened set, then resets Opened so it applies once.
        /// </summary>
        private void updateExpanders()
        {
            var expanders = this.FindVisualChildren<Expander>(lstHotkeys);
            foreach (var expander in expanders)
            {
                if (expander.Content != null)
                {
                    HotKey hotkey = getHotkeyFromExpander(expander);
                    if (hotkey.ExpandHeader.Opened)
                    {
                        expander.IsExpanded = hotkey.ExpandHeader.Opened;
                        hotkey.ExpandHeader.Opened = false;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tray icon from res/icon.ico under the start-up path. A double-click or a
        /// balloon click shows the window again in normal state.
        /// </summary>
        private void createTrayIcon()
        {
            EventHandler openAppHandler = new EventHandler(delegate (object sender, EventArgs args)
            {
                
                this.ShowInTaskbar = true;
                this.Show();
                this.WindowState = WindowState.Normal;
            });
            trayIcon = new System.Windows.Forms.NotifyIcon();
            trayIcon.Icon = new System.Drawing.Icon(System.Windows.Forms.Application.StartupPath + "/res/icon.ico");
            trayIcon.Visible = true;
            trayIcon.DoubleClick += openAppHandler;
            trayIcon.BalloonTipClicked += openAppHandler;
            // The icon is disposed when the window closes, so it does not stay in the tray.
            this.Closing += new CancelEventHandler(delegate (object s, CancelEventArgs e)
            {
                trayIcon.Dispose();
            });
            // Shared through App so other code can reach the tray icon.
            App.TrayIcon = trayIcon;
        }

        /// <summary>
        /// Enters edit mode for the right-clicked hotkey by copying its name, key and URLs into the
        /// fields and turning the background pink.
        /// </summary>
        private void beginEdit()
        {
            if (selectedHotkey != null)
            {
                editingHotkey = selectedHotkey;
                clearHotkeyFields();
                txtHotKeyName.Text = editingHotkey.Name;
                // cbKeys holds readable key strings, so selecting by ReadableKey picks the
                // matching row.
                cbKeys.SelectedItem = editingHotkey.Key.ReadableKey;
                SiteEditList.Clear();
                // Rebuilds the edit list with "Remove All" at index 0, as checkFields expects.
                SiteEditList.Add(new HotkeyCategory("Remove All", string.Empty));
                foreach (var url in editingHotkey.URLs)
                {
                    SiteEditList.Add(new HotkeyCategory(url.Name, url.URL));
                }
                MainBackgroundColor.Color = bgEditColor;
            }
        }

        /// <summary>
        /// Group headers are DockPanels whose Tag holds an ExpanderHeader. Any other header makes
        /// the casts throw.
        /// </summary>
        private HotKey getHotkeyFromExpander(Expander expander)
        {
            DockPanel dp = (DockPanel)expander.Header;
            return ((ExpanderHeader)dp.Tag).HotkeyInstance;
        }

        /// <summary>
        /// Writes the fields back into editingHotkey in place and leaves edit mode. Each group's
        /// expanded state is recorded first, so updateExpanders can reopen the groups after the
        /// view is rebuilt.
        /// </summary>
        private void endEdit()
        {
            var expanders = this.FindVisualChildren<Expander>(lstHotkeys);
            bool expanded = false;
            foreach (var expander in expanders)
            {
                if (expander.Content != null)
                {
                    HotKey hotkey = getHotkeyFromExpander(expander);
                    // The edited hotkey's own state is kept in "expanded" and passed to
                    // UpdateExpander again after its fields change.
                    if (hotkey == editingHotkey && expander.IsExpanded == true)
                    {
                        expanded = true;
                        hotkey.UpdateExpander(true);
                    }
                    else
                    {
                        hotkey.UpdateExpander(expander.IsExpanded);
                    }
                }
            }

            editingHotkey.Name = txtHotKeyName.Text;
            // Same index mapping into GetKeys() as in btnSaveHotkey_MouseDown.
            editingHotkey.Key = new NiceKey(Utilities.GetKeys()[cbKeys.SelectedIndex]);

            {
                List<HotkeyURL> urls = new List<HotkeyURL>();
                foreach (var item in SiteEditList)
                {
                    if (item.Name != "Remove All")
                    {
                        urls.Add(new HotkeyURL(item.Name, item.URL));
                    }
                }

                editingHotkey.URLs = urls.ToArray();
                cbKeys.SelectedItem = null;
                cbKeys.SelectedIndex = -1;

                MainBackgroundColor.Color = bgColor;
                editingHotkey.UpdateExpander(expanded);
                clearHotkeyFields();
                editingHotkey = null;
                // Refreshing re-sorts and regroups the list, so the hotkey can move if its name
                // changed.
                updateHotkeyView();
                //Hack because wpf
                Action afterRefresh = new Action(() =>
                {
                    updateExpanders();
                    MessageBox.Show("Hotkey Updated.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                });
                // Background priority runs the reopening after WPF has regenerated the expanders
                // from the refresh.
                this.Dispatcher.BeginInvoke(afterRefresh, System.Windows.Threading.DispatcherPriority.Background);
            }
           

         
        }

        /// <summary>
        /// Re-applies the sort and grouping after hotkeys are changed in place.
        /// </summary>
        private void updateHotkeyView()
        {
            if(lstHotkeys.ItemsSource != null)
            {
                updateItemsSource(lstHotkeys.ItemsSource);
            }
        }

        /// <summary>
        /// Leaves edit mode without touching the hotkey, so the changes in the fields are
        /// discarded.
        /// </summary>
        private void cancelEdit()
        {
            editingHotkey = null;
            MainBackgroundColor.Color = bgColor;
            clearHotkeyFields();
        }

        /// <summary>
        /// Resets the hotkey fields. If the site list has no source, it gets a lone "Add All" row.
        /// </summary>
        private void clearHotkeyFields()
        {
            if (lstSiteSelect.ItemsSource == null)
            {
                siteSelectAddOnly();
            }
            SiteEditList.Clear();
            // Leaves only the "Remove All" entry, which checkFields counts as an empty selection.
            SiteEditList.Add(new HotkeyCategory("Remove All", string.Empty));
            txtHotKeyName.Clear();
            cbKeys.SelectedIndex = -1;
        }

        private void siteSelectAddOnly()
        {
            lstSiteSelect.ItemsSource = new ObservableCollection<HotkeyCategory>() { new HotkeyCategory("Add All", string.Empty) };
        }

        /// <summary>
        /// Reads the custom-search file as pairs of length-prefixed strings (name, then URL), the
        /// format BinaryWriter.Write(string) produces, until the stream ends. A missing file leaves
        /// the list as it is.
        /// </summary>
        internal void LoadCustomCategories()
        {
            try
            {
                if(File.Exists(Constants.CustomSearchFile))
                {
                    using(FileStream fs = File.Open(Constants.CustomSearchFile, FileMode.Open))
                    {
                        using(BinaryReader br = new BinaryReader(fs))
                        {
                            CustomSearches.Clear();
                            // A file cut short mid-pair throws on ReadString. The exception is
                            // logged and a message is shown, and pairs read before that stay in
                            // the list.
                            while(fs.Position != fs.Length)
                            {
                                string name = br.ReadString();
                                string url = br.ReadString();
                                CustomSearches.Add(new HotkeyCategory(name, url));
                            }
                            updateCustomSearches();
                        }
                    }
                }

            }
            catch(Exception ex)
            {
                CrashLog.WriteLog(ex);
                MessageBox.Show("Unable to load custom search engines. See error log", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Overwrites the file with every custom search, name first, then URL, in the order
        /// LoadCustomCategories reads them.
        /// </summary>
        internal void SaveCustomCategories()
        {
            try
            {
                using (FileStream fs = File.Create(Constants.CustomSearchFile))
                {
                    using (BinaryWriter bw = new BinaryWriter(fs))
                    {
                        foreach (var cs in CustomSearches)
                        {
                            bw.Write(cs.Name);
                            bw.Write(cs.URL);
                        }
                    }
                }
                updateCustomSearches();
            }
            catch(Exception ex)
            {
                CrashLog.WriteLog(ex);
                MessageBox.Show("Unable to save custom hot keys. See error log.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Copies the custom searches into the last CategoryList entry and refreshes the bound
        /// lists. If that category was selected, selecting it again rebuilds the site list with the
        /// new entries.
        /// </summary>
        private void updateCustomSearches()
        {
            CategoryList[CategoryList.Count - 1].Categories = CustomSearches.ToArray();
            int index = lstCategorySelect.SelectedIndex;
            updateItemsSource(lstCategorySelect.ItemsSource);
            updateItemsSource(lstCustomSearches.ItemsSource);
            // The handler is called directly because setting SelectedItem to the item already
            // selected raises no SelectionChanged.
            if(index == CategoryList.Count - 1)
            {
                lstCategorySelect.SelectedItem = CategoryList[CategoryList.Count - 1];
                lstCategorySelect_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Refreshes the default collection view of the source. A null source is skipped.
        /// </summary>
        private void updateItemsSource(System.Collections.IEnumerable source)
        {
            if (source != null)
            {
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(source);
                view.Refresh();
            }
        }

        /// <summary>
        /// Binds every list to its collection and sets up the hotkey view to group by ExpandHeader
        /// and sort by Name.
        /// </summary>
        private void initViews()
        {
            lstHotkeys.ItemsSource = hotKeyController.HotKeys;
            lstCategorySelect.ItemsSource = CategoryList;
            lstSiteEdit.ItemsSource = SiteEditList;
            lstCustomSearches.ItemsSource = CustomSearches;
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstHotkeys.ItemsSource);
            // Grouping by ExpandHeader gives each hotkey its own Expander group, which the
            // right-click and expand logic read.
            view.GroupDescriptions.Add(new PropertyGroupDescription("ExpandHeader"));
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            lstCategorySelect.SelectionChanged += lstCategorySelect_SelectionChanged;
            lstSiteSelect.SelectionChanged += SiteSelect_SelectionChanged;
            lstSiteEdit.SelectionChanged += SiteEdit_SelectionChanged;
            lstHotkeys.MouseRightButtonDown += lstHotkeys_MouseRightButtonDown;
            lstHotkeys.PreviewMouseRightButtonUp += lstHotkeys_PreviewMouseRightButtonUp;

            lstProfiles.ItemsSource = Profiles;
            lstHelp.ItemsSource = Tutorials;

            clearHotkeyFields();
            updateHotkeyView();
        }

        /// <summary>
        /// Opens a context menu for the selected row on right mouse up, then clears the selection
        /// so the same row can be picked again. With no selection, selectedHotkey is cleared.
        /// </summary>
        private void lstHotkeys_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (lstHotkeys.SelectedIndex != -1)
            {
                FrameworkElement f = lstHotkeys.ItemContainerGenerator.ContainerFromItem(lstHotkeys.SelectedItem) as FrameworkElement;
                string menuName = "GeneralContextMenu";
                if (editingHotkey == null)
                {
                    selectedHotkey = (HotKey)lstHotkeys.SelectedItem;
                    menuName = "ItemContextMenu";
                }
                else
                {
                    menuName = "EditContextMenu";
                }
                ContextMenu cm = (ContextMenu)lstHotkeys.Resources[menuName];
                cm.PlacementTarget = f;
                cm.IsOpen = true;
                lstHotkeys.SelectedIndex = -1;
            }
            else
            {
                selectedHotkey = null;
            }
        }

        /// <summary>
        /// Shows the chosen category's sites in a new collection with an "Add All" row on top.
        /// Outside edit mode the category name is suggested as the hotkey name.
        /// </summary>
        private void lstCategorySelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstCategorySelect.SelectedItem != null)
            {
                SelectCategory sel = (SelectCategory)lstCategorySelect.SelectedItem;
                var col = new ObservableCollection<HotkeyCategory>(sel.Categories);
                col.Insert(0, new HotkeyCategory("Add All", string.Empty));
                if(lstSiteSelect.ItemsSource is List<HotkeyCategory>)
                {
                    ((ObservableCollection<HotkeyCategory>)lstSiteSelect.ItemsSource).Clear();
                }
                lstSiteSelect.ItemsSource = col;
                if (editingHotkey == null)
                {
                    txtHotKeyName.Text = sel.Name;
                }
            }
        }

        /// <summary>
        /// Fills both arrays by MenuState value, so changeMenuState can index them with the enum.
        /// </summary>
        private void initSlideMenu()
        {
            menuStates = new BitmapImage[6];
            menuStates[(int)MenuState.CustomSearch] = new BitmapImage(new Uri("res/gfx/ui/icon_custom_search_bg.png", UriKind.Relative));
            menuStates[(int)MenuState.Share] = new BitmapImage(new Uri("res/gfx/ui/icon_share_bg.png", UriKind.Relative));
            menuStates[(int)MenuState.Help] = new BitmapImage(new Uri("res/gfx/ui/icon_help_bg.png", UriKind.Relative));
            menuStates[(int)MenuState.Settings] = new BitmapImage(new Uri("res/gfx/ui/icon_settings_bg.png", UriKind.Relative));
            menuStates[(int)MenuState.Profiles] = new BitmapImage(new Uri("res/gfx/ui/icon_profiles_bg.png", UriKind.Relative));
            menuStates[(int)MenuState.None] = new BitmapImage(new Uri("res/gfx/ui/icons_no_bg.png", UriKind.Relative));
            slideMenus = new Panel[5];
            slideMenus[(int)MenuState.CustomSearch] = menuCustomSearch;
            slideMenus[(int)MenuState.Share] = menuShare;
            slideMenus[(int)MenuState.Help] = menuHelp;
            slideMenus[(int)MenuState.Settings] = menuSettings;
            slideMenus[(int)MenuState.Profiles] = menuProfiles;
        }

        /// <summary>
        /// Looks up the four context menus in resources and routes each menu's MenuItem clicks to
        /// its handler through AddHandler.
        /// </summary>
        private void initConextMenus()
        {
            itemMenu = (ContextMenu)lstHotkeys.Resources["ItemContextMenu"];
            generalMenu = (ContextMenu)lstHotkeys.Resources["GeneralContextMenu"];
            editMenu = (ContextMenu)lstHotkeys.Resources["EditContextMenu"];
            customSearchMenu = (ContextMenu)Resources["CustomSearchContextMenu"];

            itemMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(mi_Click));
            generalMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(mi_Click));
            customSearchMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(miCustomSearch_Click));
            editMenu.AddHandler(MenuItem.ClickEvent, new RoutedEventHandler(miEdit_Click));
        }

        /// <summary>
        /// Loads the profile path stored in the registry under LastSaved when that file exists.
        /// Otherwise it loads the default.
        /// </summary>
        private void loadLastSaved()
        {
            string last = RegistryManager.Read(RegistryManager.RegKey, "LastSaved") as string;
            bool loadDef = false;
            if (!string.IsNullOrEmpty(last) && File.Exists(last))
            {
                try
                {
                    // With showMessage false, loadProfile rethrows its errors, which are handled
                    // here.
                    loadProfile(new Profile(last), false);
                }
                catch (Exception ex)
                {
                    CrashLog.WriteLog(ex);
                    loadDef = true;
                    // After the message, the default profile is loaded below.
                    MessageBox.Show("Unable to load last saved profile... Loading default...\r\n" + ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                loadDefault();
            }

            if (loadDef)
            {
                loadDefault();
            }
        }

        /// <summary>
        /// Loads the profile into the controller, records it as current in the field, the registry
        /// and the history, and refreshes the views.
        /// </summary>
        private void loadProfile(Profile profile, bool showMessage = true)
        {
            try
            {
                hotKeyController.Load(profile.Path);
                lastSavedProfile = profile.Path;
                setLastSaved(profile.Path);
                setLoadedProfile();
                FileHistory.Push(profile.Path);
                refreshFileHistory();
                updateHotkeyView();
                if(showMessage)
                    MessageBox.Show($"Profile \'{ profile.Filename }\' Loaded.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch (Exception ex)
            {
                // Without a message, the caller reports the failure: loadLastSaved then loads
                // the default profile.
                if (!showMessage)
                    throw;
                CrashLog.WriteLog(ex);
                MessageBox.Show("Unable to load profile...", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void refreshFileHistory()
        {
            lstProfiles.ItemsSource = FileHistory.History;
        }

        /// <summary>
        /// Loads the bundled default profile. lastSavedProfile is set first, so saves go to the
        /// default path even when the load fails.
        /// </summary>
        private void loadDefault(bool showError = false)
        {
            try
            {
                lastSavedProfile = Constants.DefaultProfileLocation;
                hotKeyController.Load(Constants.DefaultProfileLocation);
                // setLoadedProfile right after replaces this with the default file's name without
                // extension.
                lblLoadedProfile.Content = "Default";
                setLoadedProfile();
                FileHistory.Push(Constants.DefaultProfileLocation);
                refreshFileHistory();
            }
            catch (Exception ex)
            {
                CrashLog.WriteLog(ex);
                if (showError)
                    MessageBox.Show("Failed to load default profile... The file may be corrupted.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Runs on success and on failure, so the label always shows the file name of
            // lastSavedProfile.
            setLoadedProfile();
        }

        /// <summary>
        /// For example, a path ending in "work.prof" shows "work".
        /// </summary>
        private void setLoadedProfile()
        {
            lblLoadedProfile.Content = Path.GetFileNameWithoutExtension(lastSavedProfile);
        }

        /// <summary>
        /// Loads the given file, or asks for one when fileName is null. A cancelled dialog returns
        /// null and nothing happens. Otherwise the first chosen file is used.
        /// </summary>
        private void handleLoad(string fileName = null)
        {
            string loadFile = null;
            if (fileName == null)
            {
                string[] fnl = FileHelpers.GetFilename(FileTypes.Open, Constants.ExtensionFilter, "Open Profile", false, string.Empty, null);
                if(fnl != null)
                {
                    loadFile = fnl[0];
                }
            }
            else
            {
                loadFile = fileName;
            }
            if (loadFile != null)
            {
                try
                {
                    hotKeyController.Load(loadFile);
                    lastSavedProfile = loadFile;
                    setLastSaved(loadFile);
                    setLoadedProfile();
                    FileHistory.Push(loadFile);
                    refreshFileHistory();
                    MessageBox.Show("Profile Loaded.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                catch (Exception ex)
                {
                    CrashLog.WriteLog(ex);
                    MessageBox.Show("Unable to load profile...", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void setLastSaved(string fn)
        {
            RegistryManager.Write(RegistryManager.RegKey, "LastSaved", fn);
        }

        private void handleNew()
        {
            string[] sl = FileHelpers.GetFilename(FileTypes.Save, Constants.ExtensionFilter, "Select Save Location", false, string.Empty, Constants.ProfileLocation);
            if (sl != null)
            {
                lastSavedProfile = sl[0];
                hotKeyController.HotKeys.Clear();
                hotKeyController.Clear();
                saveProfile();
                MessageBox.Show("New Profile Created. Hotkeys will be saved to this profile unless a new file is loaded or created.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Rebuilds Profiles from the file history, sorted by file name.
        /// </summary>
        private void refreshProfiles()
        {
            Profiles.Clear();
            List<Profile> loadedProfiles = FileHistory.History.ToList().OrderBy(x => x.Filename).ToList();
            foreach (var item in loadedProfiles)
            {
                Profiles.Add(item);
            }
            updateItemsSource(lstProfiles.ItemsSource);
        }

        /// <summary>
        /// Writes the current hotkeys to lastSavedProfile and records that path as the last saved.
        /// </summary>
        private void saveProfile()
        {
            hotKeyController.Save(lastSavedProfile);
            setLastSaved(lastSavedProfile);
            refreshProfiles();
        }

        /// <summary>
        /// Checks, in order, that a site, a key and a name are given and that no other hotkey uses
        /// the key. Each failure shows a message.
        /// </summary>
        private bool checkFields()
        {
            // Count minus one leaves out "Remove All". For example, "Remove All" plus two sites
            // gives 3 - 1 = 2, which passes.
            if (SiteEditList.Count - 1 <= 0)
            {
                MessageBox.Show("Please select at least one website (steps 1-3).", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (cbKeys.SelectedIndex == -1)
            {
                MessageBox.Show("Please set a Hotkey combination in Step 4.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            if (string.IsNullOrEmpty(txtHotKeyName.Text))
            {
                MessageBox.Show("Please name your Hotkey in Step 5.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            foreach (HotKey hk in hotKeyController.HotKeys)
            {
                // The hotkey being edited is skipped, so it can keep its own key.
                if (hk.Key.ReadableKey == cbKeys.SelectedItem.ToString() && editingHotkey != hk)
                {
                    MessageBox.Show($"This hotkey (TILDE + {hk.Key.ReadableKey}) is already used by \'{hk.Name}\'. Please select another key.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }
            

            return true;
        }

        /// <summary>
        /// Plays the ShowMenu or HideMenu storyboard on the panel. Showing also starts the 0.1 s
        /// window in which outside clicks are ignored.
        /// </summary>
        private void ShowHideMenu(bool show, FrameworkElement menu)
        {
            if(menu != null)
            {
                insideMenu = show;
                if (show)
                {
                    menuCloseWaitTime = DateTime.Now.Ticks + TimeSpan.FromSeconds(.1).Ticks;
                }
                Storyboard sb = (show) ? (Storyboard)Resources["ShowMenu"] : (Storyboard)Resources["HideMenu"];
                sb.Begin(menu);
            }
        }

        /// <summary>
        /// Expands or collapses every expander in the hotkey list.
        /// </summary>
        private void handleCollaspe(bool expand)
        {
            var expanders = this.FindVisualChildren<Expander>(lstHotkeys);
            foreach (var expander in expanders)
            {
                expander.IsExpanded = expand;
            }
        }

        private void handleHotkeyClear()
        {
            if (hotKeyController.HotKeys.Count > 0)
            {
                if (MessageBox.Show("Are you sure you want to remove ALL Hotkeys?", "", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    hotKeyController.Clear();
                    updateHotkeyView();
                    saveProfile();
                }
            }
        }

        private void handleHotkeyRemove()
        {
            if (selectedHotkey != null)
            {
                if (MessageBox.Show("Are you sure you want to remove this Hotkey?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    hotKeyController.Remove(selectedHotkey);
                    updateHotkeyView();
                    saveProfile();
                    selectedHotkey = null;
                }
            }
        }

        /// <summary>
        /// Fills the key choices and reads the start-up and auto-copy settings into the checkboxes.
        /// </summary>
        private void initSettings()
        {
            var rawKeys = Helpers.RawKeysToList(Utilities.GetKeys());
            cbKeys.ItemsSource = rawKeys;
            cbKeys.SelectedIndex = -1;

            xStartWithWindows.IsChecked = StartupManager.IsStartupEnabled();
            xStartMinimized.IsEnabled = xStartWithWindows.IsChecked.GetValueOrDefault();
            xStartMinimized.IsChecked = StartupManager.IsStartMinimizedEnabled();
            // The registry stores AutoCopy as "1" or "0". "1" becomes true and is negated, so the
            // "disable" box is unchecked.
            xDisableAutoCopy.IsChecked = !Convert.ToBoolean(int.Parse(RegistryManager.Read("AutoCopy").ToString()));
        }

        /// <summary>
        /// Makes sure "Remove All" sits at index 0, then binds the list again.
        /// </summary>
        private void updateEditList(bool clear = false)
        {
            if (SiteEditList.Count == 0 || SiteEditList[0].Name != "Remove All")
            {
                SiteEditList.Insert(0, new HotkeyCategory("Remove All", string.Empty));
            }
            lstSiteEdit.ItemsSource = SiteEditList;
        }

        /// <summary>
        /// Walks the visual tree depth first and yields each matching child before that child's own
        /// descendants. Results come lazily as the caller enumerates.
        /// </summary>
        private IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if(depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Toggles panels: the icon of the open panel closes it. Another icon closes the open
        /// panel, then shows the new one with its side-bar image.
        /// </summary>
        private void changeMenuState(MenuState newState)
        {
            if(newState == currentMenuState)
            {
                closeMenu();
            }
            else
            {
                if(currentMenu != null)
                {
                    closeMenu();
                }

                SideMenu.Source = menuStates[(byte)newState];
                currentMenuState = newState;
                currentMenu = slideMenus[(byte)newState];
                // menuExitTrigger goes to z-index 1, just below the panel at 2, so it covers the
                // rest of the window while the panel is open.
                Panel.SetZIndex(menuExitTrigger, 1);
                Panel.SetZIndex(currentMenu, 2);
                ShowHideMenu(true, currentMenu);
            }
        }

        /// <summary>
        /// Hides the open panel and sends it and the exit trigger behind other elements. It expects
        /// currentMenu to be set.
        /// </summary>
        private void closeMenu()
        {
            Panel.SetZIndex(menuExitTrigger, -1);
            Panel.SetZIndex(currentMenu, -1);
            ShowHideMenu(false, currentMenu);
            SideMenu.Source = menuStates[(byte)MenuState.None];
            currentMenu = null;
            currentMenuState = MenuState.None;
        }

        /// <summary>
        /// Asks for a save location (filename is the suggested name), saves an empty profile there
        /// and makes it current. Returns the path, or null when the dialog is cancelled or throws.
        /// </summary>
        private string createNewProfile(bool showMessage = true, string filename = "")
        {
            string[] sl = null;
            try
            {
                sl = FileHelpers.GetFilename(FileTypes.Save, Constants.ExtensionFilter, "Select Save Location", false, filename, Constants.ProfileLocation);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }
            if (sl != null)
            {
                lastSavedProfile = sl[0];
                // Clearing the hotkeys before saveProfile means the new file starts empty.
                hotKeyController.HotKeys.Clear();
                saveProfile();
                updateHotkeyView();
                refreshProfiles();
                setLoadedProfile();
                setLastSaved(sl[0]);
                FileHistory.Push(sl[0]);
                refreshFileHistory();
                if(showMessage)
                    MessageBox.Show($"New Profile \'{ Path.GetFileNameWithoutExtension(sl[0]) }\' Created. Hotkeys will be saved to this profile unless a new file is loaded or created.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return lastSavedProfile;
            }
            return null;
        }

        /// <summary>
        /// The HWND exists only after source initialization, so the message hook is added here.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// The window shows in the taskbar only in normal state. Minimizing hides it there, drops
        /// the border and shows a 2000 ms tray balloon.
        /// </summary>
        protected override void OnStateChanged(EventArgs e)
        {
            ShowInTaskbar = WindowState == WindowState.Normal;

            if (WindowState == WindowState.Minimized)
            {
                WindowStyle = WindowStyle.None;
                trayIcon.ShowBalloonTip(2000, "Obberen Minimized", "Obberen will continue to run in the background.", System.Windows.Forms.ToolTipIcon.Info);
            }

            base.OnStateChanged(e);
        }

        /// <summary>
        /// After activation, the border is removed again at ApplicationIdle priority, undoing the
        /// bordered style MinButton_MouseDown set.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            if(WindowStyle != WindowStyle.None)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new System.Windows.Threading.DispatcherOperationCallback(delegate
                {
                    WindowStyle = WindowStyle.None;
                    return null;
                }), null);
            }
        }

        /// <summary>
        /// Restores the window when Constants.SSM_NORMALIZE arrives. It leaves handled unchanged
        /// and returns zero, so every message, this one included, still gets default processing.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == Constants.SSM_NORMALIZE)
            {
                Instance.WindowState = WindowState.Normal;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Decodes clipboard text into a suggested profile name (parts[0]) and profile data
        /// (parts[1]). It shows a preview, then creates a new profile file and imports the data
        /// into it. Any exception shows one generic message.
        /// </summary>
        private void btnImportProfile_Click(object sender, RoutedEventArgs e)
        {
            if(MessageBox.Show("Are you sure you want to import a profile from your clipboard?", "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                try
                {
                    string clipboard = Clipboard.GetText();
                    string[] parts = hotKeyController.Decode(clipboard);
                    if (ProfileImportPreviewDialog.Confirm(parts[1]))
                    {
                        // Opens the save dialog with the decoded name suggested and hides the
                        // "created" message, since a message about the import follows.
                        string newProfile = createNewProfile(false, parts[0]);
                        HotkeyController.Instance.Import(parts[1], newProfile);
                        MessageBox.Show("Your profile has been imported! Save your new profile under your desired name to keep changes.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show("Unable to import profile...", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// After confirmation, puts the exported text of the current profile on the clipboard.
        /// </summary>
        private void btnExportProfile_Click(object sender, RoutedEventArgs e)
        {
            string currentProfile = Path.GetFileNameWithoutExtension(lastSavedProfile);
            if(MessageBox.Show($"Are you sure you want to share \'{currentProfile}\'?", "", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
            {
                string profileData = hotKeyController.Export(lastSavedProfile);
                Clipboard.SetText(profileData);
                MessageBox.Show($"\'{currentProfile}\' has been exported to your clipboard. You may share your profile anywhere.", "", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Values are used as array indexes in initSlideMenu and changeMenuState. None is last and
        /// has an image but no panel.
        /// </summary>
        private enum MenuState : byte
        {
            CustomSearch = 0,
            Share = 1,
            Profiles = 2,
            Settings = 3,
            Help = 4,
            None = 5,
        }
    }
}
