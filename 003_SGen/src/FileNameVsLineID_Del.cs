/*
 * Holds a file name plus fluid, area and serial parts; every text property reads back in upper
 * case. Reflection helpers read or set a property by its name.
 */
using System.Reflection;

namespace S_Gen

{
  public class FileNameVsLineID_Del
  {
    public int ID { get; set; }
    private string filename = "";
    public string FILENAME
    {
      get { return filename.ToUpper(); }
      set { filename = value; }
    }

    /// <summary>
    /// LINENO joins FLUID and SERIAL (AREA is not used); with the defaults it reads "_-_".
    /// </summary>
    public string LINENO => (this.FLUID + "-" + this.SERIAL).ToUpper();

    private string fluid = "_";
    public string FLUID
    {
      get
      {
        return this.fluid.ToUpper();
      }
      set { fluid = value; }
    }
    private string area = "_";
    public string AREA
    {
      get { return area.ToUpper(); }
      set { area = value; }
    }
    private string serial = "_";
    public string SERIAL
    {
      get { return serial.ToUpper(); }
      set { serial = value; }
    }

    /// <summary>
    /// The lookup uses the exact public property name. An unknown name gives a null PropertyInfo
    /// and throws NullReferenceException, and so does a property whose value is null.
    /// </summary>
    public string GetValuebyName(string fldName)
    {
      string value = "";
      System.Type T = typeof(FileNameVsLineID_Del);
      PropertyInfo pi = T.GetProperty(fldName);
      value = pi.GetValue(this).ToString();
      return value;
    }

    /// <summary>
    /// Sets the value as a string, which works for the string properties with setters. ID is an int
    /// and LINENO has no setter, so SetValue throws for either.
    /// </summary>
    public void SetValuebyName(string fldName, string val)
    {
      System.Type T = typeof(FileNameVsLineID_Del);
      PropertyInfo pi = T.GetProperty(fldName);
      pi.SetValue(this, val);
    }

  }
}
