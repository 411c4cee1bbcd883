/*
 * Creates WinForms controls by reflection from a control row that names a type and an assembly. It
 * can then apply initial property values stored as a hashtable: each key is a dotted property path
 * and each value is a BinaryFormatter blob. SaveObjectProperties produces tables of that shape,
 * and LoadObjectProperties reads them back. Both walk dotted paths through public properties with
 * FindPropertyObject. The overload taking an attribute view also names the control after the
 * attribute, and it hands the service provider and the view to controls that accept them.
 */
using System;
using static Campus.BaseEngine.MetaData.Data.NorlavexMetaData;
using Campus.BaseEngine.Utils;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;


namespace Campus.BaseEngine.MetaData.Controls.GridAdapter.FormBuilder
{
    /// <summary>
    /// Фабрика, создающая контролы определённого типа.
    /// </summary>
    public class TControlFactory: IControlFactory
    {
        /// <summary>
        /// Used only to pass to created controls that implement
        /// IMetaDataControlWithServiceProvider. The constructor does not check it, so it may be
        /// null.
        /// </summary>
        private IServiceProvider serviceProvider;
        
        public TControlFactory(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
        }

        #region IControlFactory Members

        public Control CreateControl(TAttributeView attrView)
        {
            // Initial settings from the control row are already applied by this call before the
            // name and service provider are set.
            Control control = CreateControl(attrView.AppControl);
            control.Name = attrView.AttributeRow.AppName;
            if (control is IMetaDataControlWithServiceProvider)
            {
                ((IMetaDataControlWithServiceProvider)control).serviceProvider = serviceProvider;
                ((IMetaDataControlWithServiceProvider)control).attributeView = attrView;
            }
            return control;
        }

        public Control CreateControl(TAppControlRow AppControlRow)
        {
            ParamMissedException.CheckParam(AppControlRow, "AppControlRow");

            var type = TTypeLoader.LoadType(AppControlRow.SysControlName, AppControlRow.AssemblyName);
            if (type == null)
            {
                throw new TracedException("Тип контрола '{0}' из сборки '{1}' не создан.", AppControlRow.AssemblyName, AppControlRow.SysControlName);    
            }
            // IsSubclassOf is strict: System.Windows.Forms.Control itself is rejected, and only
            // derived types pass.
            if (!type.IsSubclassOf(typeof(Control)))
            {
                throw new TracedException("Тип контрола '{0}' не является наследником типа System.Windows.Forms.Control", type.Name);
            }
            // Activator.CreateInstance needs a public parameterless constructor; without one it
            // throws instead of returning.
            var control = (Control)Activator.CreateInstance(type);
            if (control == null)
            {
                throw new TracedException("Не удалось создать контрол типа '{0}'.", type.Name);
            }
            if (!AppControlRow.IsInitialSettingsNull())
            {
                LoadObjectProperties(control, AppControlRow.InitialSettingsHash);
            }
            return control;
        }

        /// <summary>
        /// Applies each entry by splitting its key at the last dot into an owner path and a
        /// property name. For example, "Properties.NullText" resolves the object in Data.Properties
        /// and sets its NullText; a key without a dot sets a property on Data itself. Entries are
        /// applied in hashtable enumeration order, which is not defined.
        /// </summary>
        public void LoadObjectProperties(object Data, Hashtable Properties)
        {
            if (Properties == null)
                return;
            foreach (string key in Properties.Keys)
            {
                PropertyInfo MyPropertyInfo = null;
                object getvalue = null;
                object data = Data;
                if (key.Contains("."))
                {
                    data = FindPropertyObject(Data, key.Substring(0, key.LastIndexOf(".")));
                }
                if (data == null)
                {
                    throw new Exception(String.Format("Не найдено свойство '{0}'.",key.Substring(0, key.LastIndexOf("."))));
                }
                // With no dot, LastIndexOf returns -1 and the whole key becomes the name. For
                // "Properties.NullText" (length 19), LastIndexOf is 10, so Substring(11, 8) gives
                // "NullText".
                string name = key.Substring(key.LastIndexOf(".") + 1, key.Length - key.LastIndexOf(".") - 1);
                // Matches the exact, case-sensitive name among the type's public properties; the
                // first match found is used.
                foreach (PropertyInfo currInfo in data.GetType().GetProperties())
                {
                    if (currInfo.Name == name)
                    {
                        MyPropertyInfo = currInfo;
                        break;
                    }
                }
                if (MyPropertyInfo == null)
                {
                    throw new Exception(String.Format("Не найдено свойство '{0}'.", name));
                }
                // Each value must be a byte array; any other type makes this cast throw
                // InvalidCastException.
                System.IO.MemoryStream stream = new System.IO.MemoryStream((byte[])Properties[key]);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter deserializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                getvalue = deserializer.Deserialize(stream);
                MyPropertyInfo.SetValue(data, getvalue,null);
                stream.Close();
            }
        }

        /// <summary>
        /// Walks a dotted path through public property values. For "Properties.Appearance" it reads
        /// Data.Properties, then that object's Appearance. A null value along the way ends the walk
        /// and null is returned. If the first segment matches no property, the loop stops at once
        /// and Data itself is returned.
        /// </summary>
        private static object FindPropertyObject(object Data, string propertyPath)
        {
            Type objType = Data.GetType();
            PropertyInfo property = null;
            string[] properties = propertyPath.Split(new char[] { '.' });
            object currObj = Data;
            foreach (PropertyInfo PInfo in objType.GetProperties())
            {
                if (PInfo.Name == properties[0])
                {
                    property = PInfo;
                    currObj = property.GetValue(currObj, null);
                    break;
                }
            }
            for (int i = 1; i < properties.Length; i++)
            {
                foreach (PropertyInfo PInfo in currObj.GetType().GetProperties())
                {
                    if (PInfo.Name == properties[i])
                    {
                        property = PInfo;
                        break;
                    }
                }
                if (property == null)
                    break;
                currObj = property.GetValue(currObj, null);
                if (currObj == null)
                    break;
            }
            return currObj;
        }
        /// <summary>
        /// Walks the path the same way as FindPropertyObject but returns the last PropertyInfo
        /// matched instead of its value.
        /// </summary>
        private static PropertyInfo FindProperty(object Data, string propertyPath)
        {
            Type objType = Data.GetType();
            PropertyInfo property = null;
            string[] properties = propertyPath.Split(new char[] { '.' });
            object currObj = Data;
            foreach (PropertyInfo PInfo in objType.GetProperties())
            {
                if (PInfo.Name == properties[0])
                {
                    property = PInfo;
                    currObj = property.GetValue(currObj, null);
                    break;
                }
            }
            for (int i = 1; i < properties.Length; i++)
            {
                foreach (PropertyInfo PInfo in currObj.GetType().GetProperties())
                {
                    if (PInfo.Name == properties[i])
                    {
                        property = PInfo;
                        break;
                    }
                }
                if (property == null)
                    break;
                currObj = property.GetValue(currObj, null);
                if (currObj == null)
                    break;
            }
            return property;
        }

        /// <summary>
        /// Resolves the value at the path and accepts it only if its type is a value type, an
        /// array, or carries SerializableAttribute, including one inherited from a base type. A
        /// null value throws instead of being saved.
        /// </summary>
        public static object CheckSaveEnabled(Object Data, string propertyPath)
        {
            object obj = FindPropertyObject(Data, propertyPath);
            if (obj == null)
                throw new Exception(String.Format("Не найден объект для {0}", propertyPath));
            if (!obj.GetType().IsValueType && !obj.GetType().IsArray && System.Attribute.GetCustomAttribute(obj.GetType(), typeof(System.SerializableAttribute), true) == null)
            {
                throw new Exception(String.Format("Тип '{0}' свойства '{1}' нельзя сериализовать.",obj.GetType().ToString(), propertyPath));
            }
            return obj;
        }

        /// <summary>
        /// Counterpart of LoadObjectProperties: maps each path to the serialized bytes of its
        /// current value. An empty path list returns null rather than an empty table, and a
        /// repeated path makes Hashtable.Add throw.
        /// </summary>
        public static Hashtable SaveObjectProperties(Object Data, string[] Properties)
        {
            Hashtable res = null;
            Type objType = Data.GetType();

            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter serializer = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

            foreach (string prop in Properties)
            {
                object data = CheckSaveEnabled(Data, prop);
                if (data == null)
                {
                    throw new Exception(String.Format("Не найден объект для {0}",prop));
                }
                System.IO.MemoryStream stream = new System.IO.MemoryStream();
                serializer.Serialize(stream, data);
                byte[] bt_data = new byte[stream.Length];
                // The stream is rewound to the start after writing, so Read copies the whole
                // serialized payload into an array of exactly its length.
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                stream.Read(bt_data, 0, (int)stream.Length);
                stream.Close();
                if (res == null)
                    res = new Hashtable();
                res.Add(prop, bt_data);
            }
            return res;
        }

       
        #endregion
    }
}
