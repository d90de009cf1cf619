/*
 * Fixed set of HTTP content types. The private constructor allows only the four shared instances,
 * and ToString returns the media type string each one wraps.
 */
using System.ServiceProcess;
using System.Configuration.Install;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

public class TipoEncabezado
{
    private string Key;

    public static readonly TipoEncabezado XML = new TipoEncabezado("application/xml");

    public static readonly TipoEncabezado JSON = new TipoEncabezado("application/json");

    public static readonly TipoEncabezado XmlImportado = new TipoEncabezado("application/octet-stream");

    public static readonly TipoEncabezado Fichero = new TipoEncabezado("multipart/form-data");

    private TipoEncabezado(string key) => Key = key;

    public override string ToString() => Key;
}
