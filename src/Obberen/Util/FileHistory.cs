/*
 * Keeps the recently used profiles as an observable list, newest first, and mirrors it as one path
 * per line in the history file. Load fills the list from the file, Push moves or adds a path to
 * the front and then saves, and Save rewrites the whole file from the list; fileSync keeps the
 * read and write passes from overlapping.
 */
using TelnoVel;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using Obberen;
using System.Windows.Forms;
using Obberen.Util;


namespace Obberen.Util
{
    class FileHistory
    {
        private static ObservableCollection<Profile> history = new ObservableCollection<Profile>();
        private static object fileSync = new object();

        public static ObservableCollection<Profile> History
        {
            get
            {
                return history;
            }
        }

        public static void Load()
        {
            //creates the history file if it doesnt exist, by writing the default profile path there, or if that doesnt exist, it creates 
            //a new blank history file..
            if (!File.Exists(Constants.FileHistoryLocation))
            {
                if (!File.Exists(Constants.DefaultProfileLocation))
                {
                    File.Create(Constants.FileHistoryLocation).Close();
                }
                else
                {
                    File.WriteAllText(Constants.FileHistoryLocation, Constants.DefaultProfileLocation + Environment.NewLine);
                }
            }

            bool profilesMissing = false;
            lock (fileSync)
            {
                try
                {
                    using (StreamReader sr = new StreamReader(Constants.FileHistoryLocation))
                    {
                        while (!sr.EndOfStream)
                        {
                            string path = sr.ReadLine();
                            // A path whose file is gone is not loaded and the flag records it; the
                            // line stays in the history file until the next Save rewrites it from
                            // the list.
                            if (File.Exists(path))
                            {
                                History.Add(new Profile(path));
                            }
                            else
                            {
                                profilesMissing = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Read failures are logged, then raised as InvalidOperationException with a
                    // fixed message.
                    CrashLog.WriteLog(ex);
                    throw new InvalidOperationException("Unable to read profile history.");
                }
            }
            // Raised after the lock is released and after every existing profile was added, so a
            // caller that catches it still has a usable list.
            if (profilesMissing)
            {
                throw new FileNotFoundException("Some history profiles are not found and have been removed from history.");
            }
        }

        public static void Save()
        {
            try
            {
                lock (fileSync)
                {
                    using (StreamWriter sw = new StreamWriter(Constants.FileHistoryLocation))
                    {
                        // Writes in list order, so the newest entry is the first line and Load
                        // adds it first.
                        foreach (var profile in History)
                        {
                            sw.WriteLine(profile.Path); //wont save the profile, just the path to the profile...
                        }
                    }
                }
            }
            catch
            {
                //nothing could happen really probably... so lets not crash the program...
            }
        }

        public static void Push(string filename)
        {
            // Paths are compared exactly, case included, and only the first match is removed. For
            // example [a, b, c] with Push(b) becomes [b, a, c], and Push(d) then gives [d, b, a,
            // c].
            for (int i = 0; i < History.Count; i++)
            {
                if (History[i].Path == filename)
                {
                    History.RemoveAt(i);
                    break;
                }
            }
            History.Insert(0, new Profile(filename));
            Save();
        }
    }
}
