/*
 * Reversible XOR text cipher with hex output. LORNEVANCifrar builds a key stream from the decimal
 * character codes of aClave and XORs each plaintext character with it, writing two hex digits per
 * result. With aDOBLE_Encripta set, it XORs that hex text again using a number derived from
 * a_Lic__Bloq_Cad, then appends that number in clear. LORNEVANDescifrar undoes the passes in
 * reverse order and reads the second key back from the suffix. CVal, SubstStr and IsBlank are
 * helpers that turn any failure into 0, an empty string or false.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public class LORNEVANCifrado
{


    private const int cCodeSys = 971977; //este numero es la clave para hacer el cifrado de la licencia y el bloqueo
	/// <summary>
	/// LORNEVANDescifrar takes the length of this constant's decimal text, nine characters, as the
	/// length of the clear suffix it strips.
	/// </summary>
	private const int cCodeInc = 100000000;
	private const short cCodeMult = 1000;
	/// <summary>
	/// Never throws: blank values and any conversion error give 0, floats and decimals convert
	/// directly, and every other type goes through Val.
	/// </summary>
	private double CVal(ref object aValor)
	{
		double result;
		try
		{
			string strn = Strings.Mid(Strings.Format(1234, "#,##0"), 2, 1);
			string oldsub = Strings.Mid(Conversions.ToString(0.1d), 2, 1);
			if (IsBlank(ref aValor))
			{
				result = 0d;
			}
			else
			{
				switch (Information.VarType(RuntimeHelpers.GetObjectValue(aValor)))
				{
					case VariantType.String:
					{
						string strn2 = Conversions.ToString(aValor);
						string newsub = "";
						CompareMethod compare = CompareMethod.Binary;
						bool firstOnly = false;
						// Strings first lose every thousands separator, then the culture's decimal
						// separator becomes a dot, because Val only reads a dot; with '.' and ','
						// as separators, "1.234,5" becomes "1234,5", then "1234.5", giving 1234.5.
						strn = SubstStr(ref strn2, ref strn, ref newsub, ref compare, ref firstOnly);
						newsub = ".";
						compare = CompareMethod.Binary;
						firstOnly = false;
						result = Conversion.Val(SubstStr(ref strn, ref oldsub, ref newsub, ref compare, ref firstOnly));
						break;
					}
					case VariantType.Single:
					case VariantType.Double:
					case VariantType.Decimal:
						result = Conversions.ToDouble(RuntimeHelpers.GetObjectValue(aValor));
						break;
					default:
						result = Conversion.Val(RuntimeHelpers.GetObjectValue(aValor));
						break;
				}
			}
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			Exception ex2 = ex;
			result = 0d;
			ProjectData.ClearProjectError();
		}
		return result;
	}
	/// <summary>
	/// An empty oldsub, which InStr would always find at position 1, returns the input unchanged,
	/// as does an oldsub equal to newsub.
	/// </summary>
	private string SubstStr(ref string strn, ref string oldsub, ref string newsub, [Optional][DefaultParameterValue(CompareMethod.Binary)] ref CompareMethod compare, [Optional][DefaultParameterValue(false)] ref bool FirstOnly)
	{
		string result;
		try
		{
			if (Operators.CompareString(oldsub, "", false) == 0 | (Operators.CompareString(oldsub, newsub, false) == 0))
			{
				result = strn;
			}
			else
			{
				int num = 1;
				string text = "";
				string text2 = strn;
				int length = Strings.Len(oldsub);
				while (num != 0)
				{
					// Each search runs on the unconsumed tail only, so inserted text is never
					// searched again; "1.234.5" with "." replaced by "" gives "12345".
					num = Strings.InStr(1, text2, oldsub, compare);
					if (num != 0)
					{
						text += Strings.Left(text2, num - 1) + newsub;
						text2 = Strings.Mid(text2, num + length);
						if (FirstOnly)
						{
							break;
						}
					}
				}
				result = text + text2;
			}
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			Exception ex2 = ex;
			result = "";
			ProjectData.ClearProjectError();
		}
		return result;
	}
	/// <summary>
	/// True for Nothing, DBNull or a value whose text is empty; if ToString throws, the result
	/// stays false.
	/// </summary>
	private bool IsBlank(ref object Value)
	{
		bool result = default;
		try
		{
			if (Information.IsNothing(RuntimeHelpers.GetObjectValue(Value)))
			{
				result = true;
			}
			else
			{
				result = Information.IsDBNull(RuntimeHelpers.GetObjectValue(Value)) || Information.IsNothing(RuntimeHelpers.GetObjectValue(Value)) || (Operators.CompareString(Value.ToString(), "", false) == 0);
			}
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			Exception ex2 = ex;
			ProjectData.ClearProjectError();
		}
		return result;
	}
	/// <summary>
	/// Returns true with the cipher text in aTextoENC, or false with the error description in
	/// aErrStr; every exception, including an overflow in the checked multiply, ends in the catch.
	/// </summary>
	public bool LORNEVANCifrar(string aTextoDEC, string aClave, int a_Lic__Bloq_Cad, ref string aTextoENC, [Optional][DefaultParameterValue(true)] ref bool aDOBLE_Encripta, [Optional][DefaultParameterValue("")] ref string aErrStr)
	{
		bool result;
		try
		{
			string text = "";
			// Each XOR uses the code of one digit character of the concatenated codes, not the
			// number itself: key "AB" gives "6566", so the XORs use 54, 53, 54, 54 in turn.
			int length = Strings.Len(aClave);
			int num = 1;
			while (num <= length)
			{
				text += Conversions.ToString(Strings.Asc(Strings.Mid(aClave, num, 1)));
				num++;
			}
			int num2 = 1;
			string text2 = "";
			int length2 = Strings.Len(aTextoDEC);
			int num3 = 1;
			// An empty aClave leaves the stream empty, so Asc on an empty Mid throws for any
			// non-empty plaintext and the call returns false.
			while (num3 <= length2)
			{
				int value = Strings.Asc(Strings.Mid(text, num2, 1));
				num2++;
				if (num2 > Strings.Len(text))
				{
					num2 = 1;
				}
				int value2 = Conversions.ToInteger(Strings.Asc(Strings.Mid(aTextoDEC, num3, 1)));
				int num4 = value ^ value2;
				// Hex adds no padding, so one-digit values get a leading zero; LORNEVANDescifrar
				// relies on exactly two characters per input character.
				string text3 = Conversion.Hex(num4);
				if (Strings.Len(text3) < 2)
				{
					text3 = "0" + text3;
				}
				text2 += text3;
				num3++;
			}
			if (!aDOBLE_Encripta)
			{
				aTextoENC = text2;
			}
			else
			{
				object valor = cCodeMult;
				// CVal turns 1000 into a double whose text parses back to 1000; the checked
				// product throws on Int32 overflow instead of wrapping.
				int num5 = checked(a_Lic__Bloq_Cad * int.Parse(CVal(ref valor).ToString()));
				int value3 = num5 ^ cCodeSys;
				valor = cCodeInc;
				string text4 = Conversions.ToString(Conversions.ToDouble(value3) + CVal(ref valor));
				text = "";
				int length3 = Strings.Len(text4);
				int num6 = 1;
				while (num6 <= length3)
				{
					text += Conversions.ToString(Strings.Asc(Strings.Mid(text4, num6, 1)));
					num6++;
				}
				num2 = 1;
				string text5 = "";
				int length4 = Strings.Len(text2);
				int num7 = 1;
				// The second pass XORs every hex character, so the result holds four hex digits
				// per plaintext character, followed by text4.
				while (num7 <= length4)
				{
					int value4 = Strings.Asc(Strings.Mid(text, num2, 1));
					num2++;
					if (num2 > Strings.Len(text))
					{
						num2 = 1;
					}
					int value5 = Strings.Asc(Strings.Mid(text2, num7, 1));
					int num8 = value4 ^ value5;
					string text6 = Conversion.Hex(num8);
					if (Strings.Len(text6) < 2)
					{
						text6 = "0" + text6;
					}
					text5 += text6;
					num7++;
				}
				aTextoENC = text5 + text4;
			}
			result = true;
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			Exception ex2 = ex;
			aErrStr = Information.Err().Description;
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}
	/// <summary>
	/// Needs the same aClave and aDOBLE_Encripta as the encryption; a_Lic__Bloq_Cad isn't needed,
	/// because its derived number is read from the suffix.
	/// </summary>
	public bool LORNEVANDescifrar(string aTextoENC, string aClave, ref string aTextoDEC, [Optional][DefaultParameterValue(true)] ref bool aDOBLE_Encripta, [Optional][DefaultParameterValue("")] ref string aErrStr)
	{
		bool result;
		try
		{
			string text;
			if (!aDOBLE_Encripta)
			{
				text = aTextoENC;
			}
			else
			{
				// The suffix's digit codes rebuild the second-pass key stream exactly as
				// LORNEVANCifrar built it.
				string text2 = Strings.Left(aTextoENC, Strings.Len(aTextoENC) - Strings.Len(Conversions.ToString(cCodeInc)));
				string text3 = Strings.Right(aTextoENC, Strings.Len(Conversions.ToString(cCodeInc)));
				string text4 = "";
				int length = Strings.Len(text3);
				int num = 1;
				while (num <= length)
				{
					text4 += Conversions.ToString(Strings.Asc(Strings.Mid(text3, num, 1)));
					num++;
				}
				int num2 = 1;
				text = "";
				int length2 = Strings.Len(text2);
				int num3 = 1;
				while (num3 <= length2)
				{
					int value = Strings.Asc(Strings.Mid(text4, num2, 1));
					num2++;
					if (num2 > Strings.Len(text4))
					{
						num2 = 1;
					}
					// Reads two hex digits per step, so the index advances by 2 while the key
					// stream advances by one, matching one key character per encrypted character.
					string expression = Strings.Mid(text2, num3, 2);
					int value2 = int.Parse(Conversion.Val("&H" + expression).ToString());
					int num4 = value ^ value2;
					text += Conversions.ToString(Strings.Chr(num4));
					num3 += 2;
				}
			}
			string text5 = "";
			int length3 = Strings.Len(aClave);
			int num5 = 1;
			while (num5 <= length3)
			{
				text5 += Conversions.ToString(Strings.Asc(Strings.Mid(aClave, num5, 1)));
				num5++;
			}
			// In both modes, text now holds the first-pass hex string, decoded against the key's
			// digit stream in the same way.
			int num6 = 1;
			string text6 = "";
			int length4 = Strings.Len(text);
			int num7 = 1;
			while (num7 <= length4)
			{
				int value3 = Strings.Asc(Strings.Mid(text5, num6, 1));
				num6++;
				if (num6 > Strings.Len(text5))
				{
					num6 = 1;
				}
				string expression2 = Strings.Mid(text, num7, 2);
				int value4 = int.Parse(Conversion.Val("&H" + expression2).ToString());
				int num8 = value3 ^ value4;
				text6 += Conversions.ToString(Strings.Chr(num8));
				num7 += 2;
			}
			aTextoDEC = text6;
			result = true;
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			Exception ex2 = ex;
			aErrStr = Information.Err().Description;
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}
}
