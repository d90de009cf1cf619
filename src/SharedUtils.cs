/*
 * Static helpers for database values and zip packaging. SQLString and the IsNull overloads map
 * null and DBNull to an empty string or a caller default before values go into SQL text or
 * conversions. ComprimirFichero and ComprimirFicheros copy files into a temporary FACE_temp folder
 * beside the source, zip that folder next to the sources and delete the folder. They report
 * failure through a false result and aError instead of exceptions.
 */
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

public class SharedUtils
{	
	/// <summary>
	/// Doubles embedded single quotes, so it's becomes 'it''s'; null or DBNull give an empty string
	/// rather than NULL.
	/// </summary>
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
		// The non-short-circuit | evaluates both tests, and IsDBNull on null is false, so a null
		// Value still reaches the default.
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
			// Conversions.ToInteger rounds numbers and parses numeric strings, and it throws for
			// other text; nothing here catches that.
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

	/// <summary>
	/// The base name is the file name up to its first dot: C:\x\fact.v2.xml gives the temp folder
	/// C:\x\FACE_tempfact and the zip C:\x\fact.zip. Returns true with aNombreZip set on success.
	/// </summary>
	public static bool ComprimirFichero(string aNombreFicheroOrigen, ref string aNombreZip, ref string aError)
	{
		bool result = default;
		try
		{
			if (File.Exists(aNombreFicheroOrigen)) {
				string nombreFichero = aNombreFicheroOrigen.Substring(aNombreFicheroOrigen.LastIndexOf("\\") + 1, aNombreFicheroOrigen.Length - aNombreFicheroOrigen.LastIndexOf("\\") - 1);
				// A path ending in a backslash has an empty file name and returns false without
				// setting aError; a path with no backslash makes Substring throw into the outer
				// catch.
				if (nombreFichero.Length > 0)
				{
					string nombreBase = nombreFichero.IndexOf(".") >= 0 ? nombreFichero.Substring(0, nombreFichero.IndexOf(".")) : nombreFichero;
					string ficheroZip = nombreBase + ".zip";
					string carpetaTemp = aNombreFicheroOrigen.Substring(0, aNombreFicheroOrigen.LastIndexOf("\\")) + "\\FACE_temp" + nombreBase;
					if (File.Exists(carpetaTemp + "\\" + nombreFichero))
					{
						File.Delete(carpetaTemp + "\\" + nombreFichero);
					}
					// A leftover temp folder is wiped so the archive holds only this file.
					if (Directory.Exists(carpetaTemp))
					{
						Directory.Delete(carpetaTemp, true);
					}
					Directory.CreateDirectory(carpetaTemp);
					File.Copy(aNombreFicheroOrigen, carpetaTemp + "\\" + nombreFichero);
					string rutaZip = aNombreFicheroOrigen.Substring(0, aNombreFicheroOrigen.LastIndexOf("\\"));
					if (rutaZip.EndsWith("\\"))
					{
						rutaZip += ficheroZip;
					}
					else
					{
						rutaZip = rutaZip + "\\" + ficheroZip;
					}
					// CreateFromDirectory fails if the target exists, so any earlier zip is
					// deleted first.
					if (File.Exists(rutaZip))
					{
						File.Delete(rutaZip);
					}
					try
					{
						System.IO.Compression.ZipFile.CreateFromDirectory(carpetaTemp, rutaZip);
						if (Directory.Exists(carpetaTemp))
						{
							Directory.Delete(carpetaTemp, true);
						}
						aNombreZip = rutaZip;
						result = true;
					}
					catch (Exception ex)
					{
						ProjectData.SetProjectError(ex);
						aError = ex.ToString();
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
				aError = "Error.La ruta (" + aNombreFicheroOrigen + ") dle fichero a comprimir no existe";
				result = false;
			}
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			aError = ex.ToString();
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}

	/// <summary>
	/// Collects every existing file named in the RutaFisica column, plus aNombreFicheroOrigen, into
	/// FACE_temp&lt;aIdDocObjeto&gt; and zips them as &lt;aIdDocObjeto&gt;.zip; rows whose file
	/// doesn't exist are skipped.
	/// </summary>
	public static bool ComprimirFicheros(DataTable aDTable, int aIdDocObjeto, string aNombreFicheroOrigen, ref string aNombreZip, ref string aError)
	{
		bool result;
		try
		{
			string rutaFichero = "";
			string carpetaTemp = "";
			string ficheroZip = "";
			if (aDTable != null)
			{
				foreach (DataRow dataRow in aDTable.Rows)
				{
					rutaFichero = Conversions.ToString(dataRow["RutaFisica"]);
					if (File.Exists(rutaFichero))
					{
						string nombreFichero = rutaFichero.Substring(rutaFichero.LastIndexOf("\\") + 1, rutaFichero.Length - rutaFichero.LastIndexOf("\\") - 1);
						if (nombreFichero.Length > 0)
						{
							// The temp folder sits beside the first existing file. The first copy
							// wipes it, and setting ficheroZip afterwards stops later files from
							// wiping it again. Copies overwrite, so among same-named files the
							// last one wins.
							if (carpetaTemp.Length == 0)
							{
								carpetaTemp = rutaFichero.Substring(0, rutaFichero.LastIndexOf("\\")) + "\\FACE_temp" + Conversions.ToString(aIdDocObjeto);
							}
							if (Directory.Exists(carpetaTemp) & (ficheroZip.Length == 0))
							{
								Directory.Delete(carpetaTemp, true);
							}
							if (ficheroZip.Length == 0)
							{
								ficheroZip = Conversions.ToString(aIdDocObjeto) + ".zip";
							}
							Directory.CreateDirectory(carpetaTemp);
							File.Copy(rutaFichero, carpetaTemp + "\\" + nombreFichero, true);
						}
					}
				}
			}
			if (File.Exists(aNombreFicheroOrigen))
			{
				// rutaFichero still holds the last row's path, whether that file existed or not,
				// and falls back to aNombreFicheroOrigen only when the table gave none; the zip
				// goes in that path's folder.
				if (rutaFichero.Length == 0)
				{
					rutaFichero = aNombreFicheroOrigen;
				}
				string nombreFichero = aNombreFicheroOrigen.Substring(aNombreFicheroOrigen.LastIndexOf("\\") + 1, aNombreFicheroOrigen.Length - aNombreFicheroOrigen.LastIndexOf("\\") - 1);
				if (nombreFichero.Length > 0)
				{
					if (carpetaTemp.Length == 0)
					{
						carpetaTemp = rutaFichero.Substring(0, rutaFichero.LastIndexOf("\\")) + "\\FACE_temp" + Conversions.ToString(aIdDocObjeto);
					}
					if (File.Exists(carpetaTemp + "\\" + nombreFichero))
					{
						File.Delete(carpetaTemp + "\\" + nombreFichero);
					}
					if (Directory.Exists(carpetaTemp) & (ficheroZip.Length == 0))
					{
						Directory.Delete(carpetaTemp, true);
					}
					if (ficheroZip.Length == 0)
					{
						ficheroZip = Conversions.ToString(aIdDocObjeto) + ".zip";
					}
					Directory.CreateDirectory(carpetaTemp);
					File.Copy(aNombreFicheroOrigen, carpetaTemp + "\\" + nombreFichero);
				}
			}
			// If nothing was copied, carpetaTemp is empty and CreateFromDirectory throws into the
			// inner catch; an empty rutaFichero makes Substring throw into the outer one.
			string rutaZip = rutaFichero.Substring(0, rutaFichero.LastIndexOf("\\"));
			if (rutaZip.EndsWith("\\"))
			{
				rutaZip += ficheroZip;
			}
			else
			{
				rutaZip = rutaZip + "\\" + ficheroZip;
			}
			if (File.Exists(rutaZip))
			{
				File.Delete(rutaZip);
			}
			try
			{
				System.IO.Compression.ZipFile.CreateFromDirectory(carpetaTemp, rutaZip);
				if (Directory.Exists(carpetaTemp))
				{
					Directory.Delete(carpetaTemp, true);
				}
				aNombreZip = rutaZip;
				result = true;
			}
			catch (Exception ex)
			{
				ProjectData.SetProjectError(ex);
				aError = ex.ToString();
				result = false;
				ProjectData.ClearProjectError();
			}
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			aError = ex.ToString();
			result = false;
			ProjectData.ClearProjectError();
		}
		return result;
	}

}
