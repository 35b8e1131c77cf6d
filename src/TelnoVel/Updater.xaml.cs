using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Threading;
using System.Net;
using System.Reflection;
using Obberen.Util;
using Obberen;
using System.ComponentModel;
using System.Diagnostics;

namespace TelnoVel
{
  /// <summary>
  /// Interaction logic for Updater.xaml
  /// </summary>
  public partial class Updater : Window
  {
    const string SOFTWARE_VERSION = "http://updates.example/nest/update.txt";
    const string SOFTWARE_UPDATE = "https://updates.example/nest/Obberen Research Software Setup.exe";
    const string CATEGORY_UPDATE = "http://updates.example/nest/categories.xml";
    const string HELP_UPDATE = "http://updates.example/nest/help.xml";

    WebClient wc;

    /// <summary>
    /// dlState moves from Categories to Help. Software has no data handler, since the installer
    /// comes through DownloadFileAsync.
    /// </summary>
    enum DownloadState : int
    {
      Categories,
      Help,
      Software,
    }

    DownloadState dlState = DownloadState.Categories;

    string tmpSoftwarePath = null;

    /// <summary>
    /// Private; open it through Check.
    /// </summary>
    private Updater()
    {
      InitializeComponent();
      Loaded += Updater_Loaded;
    }

    void Updater_Loaded(object sender, RoutedEventArgs e)
    {
      progress.IsIndeterminate = true;

      wc = new WebClient();
      wc.DownloadProgressChanged += wc_DownloadProgressChanged;
      wc.DownloadDataCompleted += wc_DownloadDataCompleted;


      wc.DownloadFileCompleted += wc_DownloadFileCompleted;

      // The check runs off the UI thread, so every UI change goes through Dispatcher.Invoke.
      var thr = new Thread(() =>
      {
        beginUpdateCheck();
      });

      thr.Start();
    }

    /// <summary>
    /// The software version is checked first. If it is not newer, categories are fetched, then
    /// help.
    /// </summary>
    void beginUpdateCheck()
    {
      checkSoftware();
    }

    void checkCategories()
    {
      updateStatus("Downloading categories...");

      try
      {
        // Returns at once. The result arrives in wc_DownloadDataCompleted.
        wc.DownloadDataAsync(new Uri(CATEGORY_UPDATE));
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
        Dispatcher.Invoke(Close);
      }
    }

    void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
      Dispatcher.Invoke(() =>
      {
        if (progress.IsIndeterminate)
        {
          progress.IsIndeterminate = false;
        }

        progress.Value = e.ProgressPercentage;
      });
    }

    void wc_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
    {
      switch (dlState)
      {
        case DownloadState.Categories:
        case DownloadState.Help:
          {
            if (e.Error == null)
            {
              // Round-tripping through UTF-8 replaces invalid byte sequences before the bytes are
              // stored.
              var result = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(e.Result));

              // These are the keys BuildCategories and BuildTutorials read.
              RegistryManager.Write(dlState == DownloadState.Categories ? "Categories" : "Help", result);
            }
            else
            {
              // A failed download closes the window. After a categories failure, help is not
              // fetched and the stored data stays as it was.
              Dispatcher.Invoke(Close);
              return;
            }

            // Help reuses the same client after categories. The window closes once help is done.
            if (dlState != DownloadState.Help)
            {
              dlState = DownloadState.Help;
              checkHelp();
            }
            else
            {
              Dispatcher.Invoke(Close);
            }
            break;
          }
      }
    }

    void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
      if (e.Error != null)
      {
        CrashLog.WriteLog(e.Error);
        Dispatcher.Invoke(Close);
        return;
      }

      // The installer starts and the app shuts down. Categories and help are not fetched on this
      // path.
      Process.Start(tmpSoftwarePath);
      Dispatcher.Invoke(Application.Current.Shutdown);
    }

    void checkHelp()
    {
      updateStatus("Downloading help...");

      try
      {
        wc.DownloadDataAsync(new Uri(HELP_UPDATE));
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
        Dispatcher.Invoke(Close);
      }
    }

    void checkSoftware()
    {
      try
      {
        updateStatus("Checking for software update...");
        // Blocks this background thread. A reply that is not a version string throws, and the
        // window closes.
        var newVersion = new Version(wc.DownloadString(SOFTWARE_VERSION));
        var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

        // Versions compare component by component, e.g. 1.10.0 is greater than 1.9.0.
        if (newVersion > currentVersion)
        {
          // The temp file is renamed to end in .exe so Process.Start can run it as a program.
          var tmpFile = System.IO.Path.GetTempFileName();
          tmpSoftwarePath = tmpFile + ".exe";
          File.Move(tmpFile, tmpSoftwarePath);

          updateStatus("Downloading software update...");

          try
          {
            wc.DownloadFileAsync(new Uri(SOFTWARE_UPDATE), tmpSoftwarePath);
          }
          catch (Exception e)
          {
            CrashLog.WriteLog(e);
            Dispatcher.Invoke(Close);
          }
        }
        else
        {
          checkCategories();
        }
      }
      catch (Exception e)
      {
        CrashLog.WriteLog(e);
        Dispatcher.Invoke(Close);
      }
    }

    private void updateStatus(string s)
    {
      Dispatcher.Invoke(() =>
      {
        lblStatus.Content = s;
      });
    }

    public static void Check()
    {
      var dlg = new Updater();
      dlg.ShowDialog();
    }
  }
}
