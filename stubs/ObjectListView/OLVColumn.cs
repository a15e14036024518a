// Stand-in for the ObjectListView library (BrightIdeasSoftware): a column that reads its cell
// value from the row object (AspectGetter, else the property or field named AspectName), turns
// it into text and writes edited values back (AspectPutter, else AspectName).
using System;
using System.Reflection;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public delegate object AspectGetterDelegate(object rowObject);
    public delegate void AspectPutterDelegate(object rowObject, object newValue);
    public delegate string AspectToStringConverterDelegate(object value);
    public delegate object ImageGetterDelegate(object rowObject);
    public delegate object GroupKeyGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        public string AspectName { get; set; }
        public AspectGetterDelegate AspectGetter { get; set; }
        public AspectPutterDelegate AspectPutter { get; set; }
        public AspectToStringConverterDelegate AspectToStringConverter { get; set; }
        public string AspectToStringFormat { get; set; }
        public ImageGetterDelegate ImageGetter { get; set; }
        public GroupKeyGetterDelegate GroupKeyGetter { get; set; }
        public bool IsEditable { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public bool FillsFreeSpace { get; set; }
        public int MinimumWidth { get; set; }
        public bool CellEditUseWholeCell { get; set; }

        public object GetValue(object rowObject)
        {
            if (AspectGetter != null) return AspectGetter(rowObject);
            if (String.IsNullOrEmpty(AspectName) || rowObject == null) return null;
            // An AspectName that is a dotted path or a method name finds nothing here and yields
            // null, whereas ObjectListView follows the path through nested members and calls
            // parameterless methods.
            PropertyInfo p = rowObject.GetType().GetProperty(AspectName);
            if (p != null) return p.GetValue(rowObject, null);
            FieldInfo f = rowObject.GetType().GetField(AspectName);
            return f != null ? f.GetValue(rowObject) : null;
        }

        public void PutValue(object rowObject, object newValue)
        {
            if (AspectPutter != null) { AspectPutter(rowObject, newValue); return; }
            if (String.IsNullOrEmpty(AspectName) || rowObject == null) return;
            PropertyInfo p = rowObject.GetType().GetProperty(AspectName);
            if (p != null && p.CanWrite) { p.SetValue(rowObject, newValue, null); return; }
            FieldInfo f = rowObject.GetType().GetField(AspectName);
            if (f != null) f.SetValue(rowObject, newValue);
        }

        public string ValueToString(object value)
        {
            if (AspectToStringConverter != null) return AspectToStringConverter(value);
            if (value == null) return String.Empty;
            if (!String.IsNullOrEmpty(AspectToStringFormat)) return String.Format(AspectToStringFormat, value);
            return value.ToString();
        }
    }
}
