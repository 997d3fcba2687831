/*
 * Lets a property grid show and edit a set of three scope flags, and turns those flags to and from
 * several text forms. Scopetypes holds the flags. ScopeConverter renders them as a comma list in
 * the grid, and FromString parses a loosely matched string into them. CreateValue, CreateValue2,
 * ToDisplayString and ToString each write a different text form from the same flags.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Converters
{
    class TagConverter : ExpandableObjectConverter
    {
      public override object ConvertTo(ITypeDescriptorContext context, 
        System.Globalization.CultureInfo culture, 
        object value, 
        Type destType) 
      {
        if (destType == typeof(string))
        {
        }
        return base.ConvertTo(context, culture, value, destType);
      }
    }
    class ScopeConverter : ExpandableObjectConverter
    {
      public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
      {
        // Only a Scopetypes value converted to string is handled here; any other request goes to
        // the expandable-object base conversion, which also gives the grid its child rows.
        if (destType == typeof(string) && value is Scopetypes)
        {
          Scopetypes sc = (Scopetypes)value;
          StringBuilder myString = new StringBuilder();
          if (sc.Public)
          {
            myString.Append("Public,");
          }
          if (sc.Local)
          {
            myString.Append("Local,");
          }
          if (sc.External)
          {
            myString.Append("External,");
          }
          // Each flag adds its name plus a comma, so the last comma is cut off. For example,
          // Public and External give "Public,External," which becomes "Public,External"; no flags
          // give length 0 and an empty string.
          int i = myString.ToString().Length;
          if (i > 0 && (myString.ToString().LastIndexOf(',') == i-1))
          {
            myString.Remove(i-1, 1);
          }
          return myString.ToString();
        }
        return base.ConvertTo(context, culture, value, destType);
      }
    }

    [TypeConverter(typeof(TagConverter))]
    public class TagTypes
    {

    }
    [TypeConverter(typeof(ScopeConverter))]
    public class Scopetypes
    {
      bool m_Public;
      /// <summary>
      /// Backing store of the Local property.
      /// </summary>
      bool m_Private;
      bool m_External;
     
      public Scopetypes()
      {
      }
      [Category("Required")]
      public bool Public
      {
        get
        {
          return m_Public;
        }
        set
        {
          m_Public = value;
        }
      }
      [Category("Required")]
      public bool Local
      {
        get
        {
          return m_Private;
        }
        set
        {
          m_Private = value;
        }
      }
      [Category("Required")]
      public bool External
      {
        get
        {
          return m_External;
        }
        set
        {
          m_External = value;
        }
      }
      /// <summary>
      /// Clears all three flags, then sets each one if any of its case-sensitive substrings occurs,
      /// so order and separators don't matter. For example, "public,ext" sets Public and External,
      /// and "global" also sets Public.
      /// </summary>
      public void FromString(string sValues)
      {
        m_Public = false;
        Local = false;
        External = false;
        if (sValues.Contains("global") || sValues.Contains("public") || sValues.Contains("Public"))
        {
          m_Public = true;
        }
        if (sValues.Contains("local") || sValues.Contains("Local"))
        {
          Local = true;
        }
        if(sValues.Contains("ext") || sValues.Contains("External"))
        {
          External = true;
        }
      }
      /// <summary>
      /// Writes the lowercase comma-joined form that FromString reads back, e.g. Public and Local
      /// give "public,local". A comma is added only once text is already present, so there is never
      /// a trailing one.
      /// </summary>
      public string CreateValue()
      {
        StringBuilder myString = new StringBuilder();

        if (m_Public)
        {
          myString.Append("public");
        }
        if (Local)
        {
          if(myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("local");
        }
        if (External)
        {
          if(myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("ext");
        }
        return myString.ToString();
      }
      /// <summary>
      /// Same join as CreateValue but with capitalized names, e.g. "Local,External", which
      /// FromString also accepts.
      /// </summary>
      public string CreateValue2()
      {
        StringBuilder myString = new StringBuilder();

        if (m_Public)
        {
          myString.Append("Public");
        }
        if (Local)
        {
          if (myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("Local");
        }
        if (External)
        {
          if (myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("External");
        }
        return myString.ToString();
      }
      /// <summary>
      /// Builds an OR clause over ScopeID in the write order Public (1), Local (3), External (2).
      /// For example, Public and External give "(ScopeID = 1 OR ScopeID = 2)".
      /// </summary>
      public override string ToString()
      {
        StringBuilder myString = new StringBuilder();
        if (m_Public)
        {
          myString.Append(string.Format("ScopeID = {0} OR ", 1.ToString()));
        }
        if (Local)
        {
          myString.Append(string.Format("ScopeID = {0} OR ", 3.ToString()));
        }
        if (External)
        {
          myString.Append(string.Format("ScopeID = {0} OR ", 2.ToString()));
        }
        string str = myString.ToString();
        // The trailing " OR " is removed before wrapping in parentheses; with no flags set the
        // result is an empty string, not "()".
        if (myString.Length > 0 && str.EndsWith(" OR "))
        {
          str = str.Remove(str.Length - 4);
          return string.Format("({0})", str);
        }
        return "";
      }
      /// <summary>
      /// Produces the same text as CreateValue2.
      /// </summary>
      public string ToDisplayString()
      {
        StringBuilder myString = new StringBuilder();
        if (m_Public)
        {
          myString.Append("Public");
        }
        if (Local)
        {
          if (myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("Local");
        }
        if (External)
        {
          if (myString.Length > 0)
          {
            myString.Append(",");
          }
          myString.Append("External");
        }
        return myString.ToString();
      }
    }
}
