/*
 * Shows a WinForms open or save dialog and returns the chosen paths as an array, or null when the
 * user cancels.
 */
using System;
using System.IO;
using Obberen;
using Microsoft.Win32;
using System.Windows;
using TelnoVel;

namespace Obberen.Util
{
    class FileHelpers
    {
        /// <summary>
        /// An open dialog with multi returns every selected path; without multi, and for save,
        /// control falls through to a one-element array holding FileName.
        /// </summary>
        internal static string[] GetFilename(FileTypes type,
                                            string filter = "All Files (*.*)|*.*",
                                            string title = "",
                                            bool multi = false,
                                            string filename = "",
                                            string directory = null)
        {
            System.Windows.Forms.FileDialog dlg = null;
            if (type == FileTypes.Save)
            {
                dlg = new System.Windows.Forms.SaveFileDialog();
            }
            else if (type == FileTypes.Open)
            {
                dlg = new System.Windows.Forms.OpenFileDialog();
            }
            dlg.Filter = filter;
            dlg.Title = title;
            dlg.FileName = filename;
            // A null directory leaves the dialog to choose its own starting folder.
            dlg.InitialDirectory = directory;
            if (type == FileTypes.Open)
            {
                ((System.Windows.Forms.OpenFileDialog)dlg).Multiselect = multi;
            }
            try
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (type == FileTypes.Open)
                    {
                        if (multi)
                        {
                            return ((System.Windows.Forms.OpenFileDialog)dlg).FileNames;
                        }
                    }
                    else
                    {
                        // Creating and then deleting the chosen file checks that it can be written
                        // before the caller tries; if the user picked an existing file to
                        // overwrite, this truncates and removes it. Any failure becomes an
                        // IOException.
                        try
                        {
                            using (var f = File.Create(dlg.FileName))
                            {
                                //file not in use so it will be deleted.
                            }
                            File.Delete(dlg.FileName);
                        }
                        catch (Exception)
                        {
                            throw new IOException("Unable to create savable file...");
                        }
                    }
                    return new string[] { dlg.FileName };
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                // Runs on every exit from the try, including cancel and the IOException, so the
                // dialog is disposed.
                dlg.Dispose();
            }
        }
    }
}
