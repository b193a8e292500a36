/*
 * Saves and loads the tare list as a binary-serialized file in the user's local application data
 * folder. GetTareData returns null if the file is missing, cannot be opened or cannot be read
 * back. SetTareData overwrites the file and returns false on failure. Reading goes through a
 * binder that accepts only TareData, TareData arrays and List<TareData>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace ScalesTerminal
{
    class DataTareStore
    {
        const string fName = "TareData.u7";

        private sealed class TareDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                string _tareName = typeof(TareData).FullName;

                if (typeName == _tareName)
                {
                    return typeof(TareData);
                }
                if (typeName == _tareName + "[]")
                {
                    return typeof(TareData[]);
                }
                // A generic list's type name carries its element type followed by assembly
                // details, so matching only the prefix up to the comma accepts List<TareData>
                // whatever the assembly version.
                if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[" + _tareName + ",", StringComparison.Ordinal))
                {
                    return typeof(List<TareData>);
                }
                // Any other type name stops deserialization here, and GetTareData's catch turns
                // that into a null result.
                throw new SerializationException("Unexpected type in tare data file.");
            }
        }

        public static List<TareData> GetTareData()
        {
            List<TareData> _temp = null;
            FileStream _fs;
            String _path = "";

            _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fName);

            if (!File.Exists(_path))
            {
                return null;
            }
            try
            {
                _fs = new FileStream(_path, FileMode.Open);
            }
            catch
            {
                return null;
            }

            try
            {
                IFormatter _formatter = new BinaryFormatter();
                _formatter.Binder = new TareDataBinder();
                // If the root object is a single TareData or an array, this cast throws, which is
                // also caught below and gives null.
                _temp = (List<TareData>)_formatter.Deserialize(_fs);
                _fs.Close();
            }
            catch
            {
                _fs.Close();
                return null;
            }
            return _temp;
        }

        public static bool SetTareData(List<TareData> mList)
        {
            FileStream _fs;
            
            String _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), fName);
            
            try
            {
                // Create replaces any existing file of this name.
                _fs = new FileStream(_path, FileMode.Create);
            }
            catch
            {
                return false;
            }
            try
            {
                IFormatter _formatter = new BinaryFormatter();
                
                _formatter.Serialize(_fs, mList);

                _fs.Close();
            }
            catch (Exception _exn)
            {
                // Only serialization errors are reported to the user; a failure to open the file
                // returns false silently.
                MessageBox.Show(_exn.Message);

                _fs.Close();
                return false;
            }
            return true;
        }

    }
}
