#region File Description
/*	Module:			MedProp.cs
 *	
 *	Description:	Media Type classes for the Collection types
 *	Use:			Allows Symbol to declare the type as a local class
 *					with properties.
 */
#endregion

#region Using Directives
using System;
using System.ComponentModel;
using System.Text;
#endregion

namespace Converters
{
	/***************************************************************************/

	class MediaConverter : ExpandableObjectConverter
	{
		/// <summary>
		/// Produces the text a property grid shows for a collapsed MediaTypes value: each set flag
		/// adds its code and a comma, in the fixed order below. Constant is shown as "CONST" here
		/// but written as "K" by CreateValue, and FromString accepts either. For example, with
		/// Register, Flag and DB set, the builder holds "R,F,DB," and "R,F,DB" is returned.
		/// </summary>
		public override object ConvertTo(
						  ITypeDescriptorContext context,
						  System.Globalization.CultureInfo culture,
						  object value,
						  Type destType)
		{
			// Only the conversion of a MediaTypes to string is handled here; every other pair of
			// value and target type goes to the expandable converter's base behaviour.
			if (destType == typeof(string) && value is MediaTypes)
			{
				MediaTypes Media = (MediaTypes)value;
				StringBuilder MediaString = new StringBuilder();

				/* add the available properties as required */
				if (Media.Register ) MediaString.Append("R,");
				// The order of these checks decides the order of the codes in the displayed text,
				// and it differs from the order CreateValue uses.
				if (Media.RegisterFloat) MediaString.Append("R FLOAT,");
				if (Media.Flag) MediaString.Append("F,");
				if (Media.VolatileFlag) MediaString.Append("F VOL,");
				if (Media.Timer ) MediaString.Append("T,");
				if (Media.Counter) MediaString.Append("C,");
				if (Media.Input) MediaString.Append("I,");
				if (Media.Output) MediaString.Append("O,");
				if (Media.DB) MediaString.Append("DB,");
				if (Media.RAMDB) MediaString.Append("DB RAM,");
				if (Media.Text) MediaString.Append("TEXT,");
				if (Media.RAMText) MediaString.Append("TEXT RAM,");
				if (Media.Constant) MediaString.Append("CONST,");

				/* now get rid of trailing comma if it is last char in Media String */
				int Len = MediaString.ToString().Length;
				// Drops the comma left by the last appended code. When no flag is set the builder
				// is empty, Len is 0, nothing is removed and an empty string is shown.
				if (Len > 0 && MediaString.ToString().LastIndexOf(',') == (Len - 1))
				{
					MediaString.Remove(Len - 1, 1);
				}
				return MediaString.ToString();
			}
			// Any other value or target type, including a MediaTypes converted to something other
			// than string, is handled by the base converter.
			return base.ConvertTo(context, culture, value, destType);
		}
	}

	/***************************************************************************/

	[TypeConverter(typeof(MediaConverter))]
	public class MediaTypes
	{
		/* member variables */
		private bool m_register;
		/// <summary>
		/// Each of these thirteen fields backs one public property and starts false, so a new
		/// instance has no media type selected.
		/// </summary>
		private bool m_flag;
		private bool m_timer;
		private bool m_counter;
		private bool m_input;
		private bool m_output;
		private bool m_text;
		private bool m_dB;
		/// <summary>
		/// Backs VolatileFlag, written as "F VOL" in every text form.
		/// </summary>
		private bool m_volf;
		private bool m_ramdb;
		private bool m_ramtext;
		/// <summary>
		/// Backs RegisterFloat, written as "R FLOAT" in every text form.
		/// </summary>
		private bool m_rf;
		/// <summary>
		/// Backs Constant, written as "K" by CreateValue and "CONST" by the converter; ToString
		/// matches both.
		/// </summary>
		private bool m_const;

		#region MediaType class

		/*********************************************************************/
		/* Public constructor of the class !                                 */
		/*********************************************************************/

		public MediaTypes()
		{
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Register               */
		/*********************************************************************/

		[Category("Required")]
		public bool Register
		{
			get
			{
				return m_register;
			}
			set
			{
				m_register = value;
			}
		}

		/// <summary>
		/// Every property carries the same category, so a categorised property grid lists all the
		/// flags under a single heading.
		/// </summary>
		[Category("Required")]
		public bool RegisterFloat
		{
			get
			{
				return m_rf;
			}
			set
			{
				m_rf = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Flag                   */
		/*********************************************************************/

		[Category("Required")]
		public bool Flag
		{
			get
			{
				return m_flag;
			}
			set
			{
				m_flag = value;
			}
		}

		[Category("Required")]
		public bool VolatileFlag
		{
			get
			{
				return m_volf;
			}
			set
			{
				m_volf = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Input                  */
		/*********************************************************************/

		[Category("Required")]
		public bool Input
		{
			get
			{
				return m_input;
			}
			set
			{
				m_input = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Output                 */
		/*********************************************************************/

		[Category("Required")]
		public bool Output
		{
			get
			{
				return m_output;
			}
			set
			{
				m_output = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Timer                  */
		/*********************************************************************/

		[Category("Required")]
		public bool Timer
		{
			get
			{
				return m_timer;
			}
			set
			{
				m_timer = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Counter                */
		/*********************************************************************/

		[Category("Required")]
		public bool Counter
		{
			get
			{
				return m_counter;
			}
			set
			{
				m_counter = value;
			}
		}

		[Category("Required")]
		public bool Constant
		{
			get
			{
				return m_const;
			}
			set
			{
				m_const = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_DB                     */
		/*********************************************************************/

		[Category("Required")]
		public bool DB
		{
			get
			{
				return m_dB;
			}
			set
			{
				m_dB = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_RAMDB                  */
		/*********************************************************************/

		[Category("Required")]
		public bool RAMDB
		{
			get
			{
				return m_ramdb;
			}
			set
			{
				m_ramdb = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_Text                   */
		/*********************************************************************/

		[Category("Required")]
		public bool Text
		{
			get
			{
				return m_text;
			}
			set
			{
				m_text = value;
			}
		}

		/*********************************************************************/
		/* Public property exposed to access member m_RAMText                */
		/*********************************************************************/

		[Category("Required")]
		public bool RAMText
		{
			get
			{
				return m_ramtext;
			}
			set
			{
				m_ramtext = value;
			}
		}

		#endregion MediaType class

		/*********************************************************************/

		public void ClearList()
		{
			/* clear any settings */
			Register = false;
			// All thirteen flags are reset through their properties. FromString depends on this so
			// that flags missing from its input end up false and are not kept from an earlier
			// state.
			Flag = false;
			Timer =	false;
			Counter = false;
			Input =	false;
			Output = false;
			Text =false;
			DB = false;
			RAMDB =	false;
			RAMText	= false;
			VolatileFlag = false;
			RegisterFloat = false;
			Constant = false;
		}

		/*********************************************************************/

		public void FromString(string sValues)
		{					
			/* clear/reset all the settings */
			ClearList();

			/* split the values with commas */
			string[] arVals = sValues.Split(',');
			// Each token is trimmed and then compared exactly and case-sensitively. Unknown or
			// empty tokens are skipped without error, and a repeated token just sets the same flag
			// again. For example, " R , DB RAM ,x" sets Register and RAMDB and ignores "x". Both
			// "CONST" and "K" set Constant, so the output of the converter and of CreateValue can
			// both be read back.
			foreach (string token in arVals)
			{
				string sVal = token.Trim();
				if (sVal == "R")
					Register = true;
				else if (sVal == "F")
					Flag = true;
				else if (sVal == "T")
					Timer = true;
				else if (sVal == "C")
					Counter = true;
				else if (sVal == "I")
					Input = true;
				else if (sVal == "O")
					Output = true;
				else if (sVal == "TEXT")
					Text = true;
				else if (sVal=="DB")
					DB = true;
				else if (sVal=="DB RAM")
					RAMDB = true;
				else if (sVal=="TEXT RAM")
					RAMText = true;
				else if (sVal=="F VOL")
					VolatileFlag = true;
				else if (sVal=="R FLOAT")
					RegisterFloat = true;
				else if (sVal=="CONST" || sVal=="K")
					Constant = true;
			}
		}

		/// <summary>
		/// Builds the stored comma list in the fixed order C, T, R, F, K, DB, TEXT, I, O, F VOL, R
		/// FLOAT, TEXT RAM, DB RAM. A comma goes in only when something is already in the builder,
		/// so there is never a leading or trailing comma. For example, Timer and DB give "T,DB",
		/// and no flags give "".
		/// </summary>
		public string CreateValue()
		{
			StringBuilder Str = new StringBuilder();
			/* defined the fixed Media Interface fields */
			if (Counter == true)
				Str.Append("C");
			if (Timer == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("T");
			}
			if (Register == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("R");
			}
			if (Flag == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("F");
			}
			if (Constant == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("K");
			}
			if (DB == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("DB");
			}
			if (Text == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("TEXT");
			}
			if (Input == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("I");
			}
			if (Output == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("O");
			}
			if (VolatileFlag == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("F VOL");
			}
			if (RegisterFloat == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("R FLOAT");
			}					
			if (RAMText == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("TEXT RAM");
			}
			if (RAMDB == true)
			{
				if (Str.Length > 0) Str.Append(",");
				Str.Append("DB RAM");
			}
			return Str.ToString();
		}

		/* allows us to create an sql query string with a prepared string of 'types' */
		public override string ToString()
		{
			// Builds a filter clause on a Type column. Each set flag adds one or more equality
			// tests joined by OR, and Constant adds tests for both "K" and "CONST".
			StringBuilder Str = new StringBuilder();
			/* defined the fixed Media Interface fields */
			if (Counter == true)
				Str.Append("Type = 'C' OR ");
			if (Timer == true)
				Str.Append("Type = 'T' OR ");
			if (Register == true)
				Str.Append("Type = 'R' OR ");
			if (Flag == true)
				Str.Append("Type = 'F' OR ");
			if (Constant == true)
				Str.Append("Type = 'K' OR Type = 'CONST' OR ");
			if (DB == true)
				Str.Append("Type = 'DB' OR ");
			if (Text == true)
				Str.Append("Type = 'TEXT' OR ");
			if (Input == true)
				Str.Append("Type = 'I' OR ");
			if (Output == true)
				Str.Append("Type = 'O' OR ");
			if (VolatileFlag == true)
				Str.Append("Type = 'F VOL' OR ");
			if (RegisterFloat == true)
				Str.Append("Type = 'R FLOAT' OR ");
			if (RAMText == true)
				Str.Append("Type = 'TEXT RAM' OR ");
			if (RAMDB == true)
				Str.Append("Type = 'DB RAM' OR ");

			string sRet = Str.ToString();
			/* remove the last OR */
			if (Str.Length > 0 && sRet.EndsWith(" OR "))
			{
				// Cuts the final " OR " (four characters) and puts the rest in parentheses, so
				// Counter and DB give "(Type = 'C' OR Type = 'DB')". With no flags set, an empty
				// string is returned without parentheses.
				sRet = sRet.Remove(sRet.Length - 4);
				sRet = String.Format("({0})", sRet);
			}
			return sRet;
		}


	}

	/***************************************************************************/
}
