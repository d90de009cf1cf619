using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

public class SharedUtils
{	
	public static string SQLString(object aValor)
	{
		string result;
		if (aValor == null | aValor == DBNull.Value)
		{
			result = "";
		}
		else
		{
			result = "'" + aValor.ToString().Replace("'", "''") + "'";
		}
		return result;
	}

	public static string IsNull(object Value, string DefaultValue)
	{
		string result;
		if (Value == null | Information.IsDBNull(RuntimeHelpers.GetObjectValue(Value)))
		{
			result = DefaultValue.ToString();
		}
		else
		{
			result = Value.ToString();
		}
		return result;
	}

	public static int IsNull(object Value, int DefaultValue)
	{
		int result;
		if (Value == null | Information.IsDBNull(RuntimeHelpers.GetObjectValue(Value)))
		{
			result = DefaultValue;
		}
		else
		{
			result = Conversions.ToInteger(Value);
		}
		return result;
	}

	public static double IsNull(object Value, double DefaultValue)
	{
		double result;
		if (Value == null | Information.IsDBNull(RuntimeHelpers.GetObjectValue(Value)))
		{
			result = DefaultValue;
		}
		else
		{
			result = Conversions.ToDouble(Value);
		}
		return result;
	}

	public static bool ComprimirFichero(string aNombreFicheroOrigen, ref string aNombreZip, ref string aError)
	{
		bool result = default;
		try
		{
			string text = aNombreFicheroOrigen;
			if (File.Exists(text)) {
				string text2 = text.Substring(text.LastIndexOf("\\") + 1, text.Length - text.LastIndexOf("\\") - 1);
				if (text2.Length > 0)
				{
					string text3 = text2.IndexOf(".") >= 0 ? text2.Substring(0, text2.IndexOf(".")) : text2;
					string path = text3 + ".zip";
					string text4 = text.Substring(0, text.LastIndexOf("\\")) + "\\FACE_temp" + text3;
					if (File.Exists(text4 + "\\" + text2))
					{
						File.Delete(text4 + "\\" + text2);
					}
					if (Directory.Exists(text4))
					{
						Directory.Delete(text4, true);
					}
					Directory.CreateDirectory(text4);
					File.Copy(text, text4 + "\\" + text2);
					string text5 = text.Substring(0, text.LastIndexOf("\\"));
					if (text5.EndsWith("\\"))
					{
						text5 += path;
					}
					else
					{
						text5 = text5 + "\\" + path;
					}
					if (File.Exists(text5))
					{
						File.Delete(text5);
					}
					try
					{
						System.IO.Compression.ZipFile.CreateFromDirectory(text4, text5);
						if (Directory.Exists(text4))
						{
							Directory.Delete(text4, true);
						}
						aNombreZip = text5;
						result = true;
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						Exception ex2 = ex;
						aError = ex2.ToString();
						result = false;
						ProjectData.ClearProjectError();
					}
				}
				else
				{
					result = false;
				}
			}
			else
			{
				aError = "Error.La ruta (" + text + ") dle fichero a comprimir no existe";
				result = false;
			}
		}
		catch (Exception ex3)
		{
			ProjectData.SetProjectError(ex3);
			Exception ex4 = ex3;
			aError = ex4.ToString();
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}

	public static bool ComprimirFicheros(DataTable aDTable, int aIdDocObjeto, string aNombreFicheroOrigen, ref string aNombreZip, ref string aError)
	{
		bool result;
		try
		{
			string text = "";
			string text2 = "";
			string text3 = "";
			if (aDTable != null)
			{
				foreach (DataRow dataRow in aDTable.Rows)
				{
					text = Conversions.ToString(dataRow["RutaFisica"]);
					if (File.Exists(text))
					{
						string text4 = text.Substring(text.LastIndexOf("\\") + 1, text.Length - text.LastIndexOf("\\") - 1);
						if (text4.Length > 0)
						{
							if (text2.Length == 0)
							{
								text2 = text.Substring(0, text.LastIndexOf("\\")) + "\\FACE_temp" + Conversions.ToString(aIdDocObjeto);
							}
							if (Directory.Exists(text2) & (text3.Length == 0))
							{
								Directory.Delete(text2, true);
							}
							if (text3.Length == 0)
							{
								text3 = Conversions.ToString(aIdDocObjeto) + ".zip";
							}
							Directory.CreateDirectory(text2);
							File.Copy(text, text2 + "\\" + text4, true);
						}
					}
				}
			}
			if (File.Exists(aNombreFicheroOrigen))
			{
				if (text.Length == 0)
				{
					text = aNombreFicheroOrigen;
				}
				string text4 = aNombreFicheroOrigen.Substring(aNombreFicheroOrigen.LastIndexOf("\\") + 1, aNombreFicheroOrigen.Length - aNombreFicheroOrigen.LastIndexOf("\\") - 1);
				if (text4.Length > 0)
				{
					if (text2.Length == 0)
					{
						text2 = text.Substring(0, text.LastIndexOf("\\")) + "\\FACE_temp" + Conversions.ToString(aIdDocObjeto);
					}
					if (File.Exists(text2 + "\\" + text4))
					{
						File.Delete(text2 + "\\" + text4);
					}
					if (Directory.Exists(text2) & (text3.Length == 0))
					{
						Directory.Delete(text2, true);
					}
					if (text3.Length == 0)
					{
						text3 = Conversions.ToString(aIdDocObjeto) + ".zip";
					}
					Directory.CreateDirectory(text2);
					File.Copy(aNombreFicheroOrigen, text2 + "\\" + text4);
				}
			}
			string text5 = text.Substring(0, text.LastIndexOf("\\"));
			if (text5.EndsWith("\\"))
			{
				text5 += text3;
			}
			else
			{
				text5 = text5 + "\\" + text3;
			}
			if (File.Exists(text5))
			{
				File.Delete(text5);
			}
			try
			{
				System.IO.Compression.ZipFile.CreateFromDirectory(text2, text5);
				if (Directory.Exists(text2))
				{
					Directory.Delete(text2, true);
				}
				aNombreZip = text5;
				result = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				Exception ex2 = ex;
				aError = ex2.ToString();
				result = false;
				ProjectData.ClearProjectError();
			}
		}
		catch (Exception ex3)
		{
			ProjectData.SetProjectError(ex3);
			Exception ex4 = ex3;
			aError = ex4.ToString();
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}

}
