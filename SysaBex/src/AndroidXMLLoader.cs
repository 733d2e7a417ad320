/*
 * Loads and saves XML for the game on Android from three sources: resources embedded in the
 * executing assembly, isolated storage, and the app's private files. Asset paths are turned into
 * manifest resource names before lookup. The file readers return null on any failure instead of
 * throwing, while asset reads are not guarded. Returned streams belong to the caller, except in
 * the XML helpers, which close what they open.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using System.Xml.Linq;
using GalraLin.XML;
using Microsoft.Xna.Framework;

namespace SysaBex
{
    public class AndroidXMLLoader : IXMLLoader
    {
        private Assembly _assembly = Assembly.GetExecutingAssembly();       
        /// <summary>
        /// The assembly name is the prefix of every embedded resource name.
        /// </summary>
        private string _appName = Assembly.GetExecutingAssembly().GetName().Name;
        
        /// <summary>
        /// Turns a path into a manifest resource name: with _appName "SysaBex", "Data\\a/b.xml"
        /// becomes "SysaBex.Data.a.b.xml".
        /// </summary>
        private string ConvertPathStringToResourceNameString(string name)
        {
            name = name.Replace("\\", "."); //resource names use . instead of \
            //^Can have weird characters sneak in
        
            return _appName + "." + name.Replace('/', '.');
        }
        
        public Stream GetResourceStream(string resourceName)
        {
            resourceName = ConvertPathStringToResourceNameString(resourceName);
            // GetManifestResourceStream returns null when no resource has the converted name.
            return _assembly.GetManifestResourceStream(resourceName);
        }
        
        public Stream GetResourceFromFile(string resourceName)
        {
            try
            {
                IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
                // FileMode.Open throws for a missing file, which the catch turns into null.
                return isf.OpenFile(resourceName, FileMode.Open);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public Stream GetResourceStreamForSaving(string resourceName)
        {
            //https://social.msdn.microsoft.com/Forums/en-US/842cc8f0-d65b-4c9b-9983-0a35f1744477/xna-game-on-wp8-using-isolatedstoragefile-and-isolatedstoragefilestream-classes-not-working?forum=wpdevelop

            string dir = Path.GetDirectoryName(resourceName);
            IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication();
            // Creating the directory first lets nested paths such as "saves/slot1.xml" be created;
            // the caller must close the returned stream.
            isf.CreateDirectory(dir);

            return isf.CreateFile(resourceName);
        }
        
        public XElement GetXMLAsset(string path)
        {
            Stream stream = GetResourceStream(path);
            XElement xml = XElement.Load(stream);

            // XElement.Load reads the whole tree into memory, so the stream can be closed right
            // away.
            stream.Close();
            return xml;
        }

        public XElement GetXMLFile(string path)
        {
            Stream stream = null;
            try
            {
                // OpenFileInput reads a file from the app's private files directory by name.
                stream = SysaBexGame.Activity.Application.ApplicationContext.OpenFileInput(path);
                return XElement.Load(stream);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // Runs even after the return above, so the stream is closed once parsing is done.
                if (stream != null)
                    stream.Close();
            }
        }

        public void SaveXMLFile(string path, XElement element)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var filename = Path.Combine(folder, path);
            // Saving replaces any existing file at that path.
            new XDocument(element).Save(filename);
        }
    }
}
