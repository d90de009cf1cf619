using System.Xml;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

internal static class General {
    private static string configFile = "Ahora_Impresion.exe.config";

    public static string DameValorNodo(string aNodo) {
        string returnval;

        string dirPrin = My.MyProject.Application.Info.DirectoryPath;
        returnval = "";
        var xmlDoc = new XmlDocument();
        // The config file is resolved next to the executable, independent of the current working
        // directory.
        if (!dirPrin.EndsWith(@"\"))
            dirPrin = dirPrin + @"\";
        xmlDoc.Load(dirPrin + configFile);
        BuscarNodo(xmlDoc.DocumentElement, aNodo, ref returnval);
        return returnval;
    }

    public static bool GuardaValorNodo(string aNodo, string aValor) {

        bool returnval = false;
        XmlWriterSettings writerSettings = new XmlWriterSettings();
        writerSettings.Indent = true;

        XmlDocument xml = new XmlDocument();
        string rutaConfig = System.IO.Path.Combine(My.MyProject.Application.Info.DirectoryPath, configFile);
        xml.Load(rutaConfig);

        XmlNode rootNode = xml.DocumentElement;
        // Walks only three levels below the root, where settings groups appear, and updates the
        // first child whose markup contains the name in double quotes; a setting name that appears
        // quoted inside another element would match that element too.
        foreach (XmlNode node in rootNode.ChildNodes) {

            foreach (XmlNode dnode in node.ChildNodes) {
                if (Strings.InStr(dnode.Name, "Setting", CompareMethod.Binary) > 0)
                  {
                    foreach (XmlNode gnodo in dnode.ChildNodes) {
                        // lo es puesto que el nombe de la conexion aparece en uno de los datos
                        if (Strings.InStr(gnodo.OuterXml, "\"" + aNodo + "\"", CompareMethod.Binary) > 0) {
                            gnodo.ChildNodes[0].InnerText = aValor;
                            if (Operators.CompareString(aValor, "", false) == 0)
                                gnodo.ChildNodes[0].InnerText = "";
                            xml.Save(rutaConfig);
                            return true;
                        }
                    }

                }
               
                
            }
        }

        return returnval;
    }

    public static bool IsBlank(object aValue) {
        return Information.IsDBNull(aValue) || Information.IsNothing(aValue) || Operators.CompareString(aValue.ToString(), "", false) == 0;
    }

    // Busca en un nodeocontrol y a sus hijos recursivamente un atributo con el nombre que se le pasa por parametros y lo devuelve por referencia
    private static void BuscarNodo(XmlNode NodoOrigen, string NodoBuscado, ref string Valor) {

        foreach (XmlNode Nodo in NodoOrigen.ChildNodes) {

            // A name attribute wins over key: connection strings return connectionString, other
            // named elements return their inner text, and appSettings entries return value. The
            // search is depth-first and stops at the first match, or in a deeper branch at the first
            // match with a value.
            if (Nodo.Attributes != null && Nodo.Attributes.GetNamedItem("name") != null && Operators.CompareString(Nodo.Attributes.GetNamedItem("name").Value, NodoBuscado, false) == 0) {
                if (Nodo.Attributes.GetNamedItem("connectionString") != null)
                    Valor = Nodo.Attributes.GetNamedItem("connectionString").Value;
                else
                    Valor = Nodo.InnerText;
                return;
            } else if (Nodo.Attributes != null && Nodo.Attributes.GetNamedItem("key") != null && Operators.CompareString(Nodo.Attributes.GetNamedItem("key").Value, NodoBuscado, false) == 0) {
                Valor = Nodo.Attributes.GetNamedItem("value").Value;
                return;
            } else if (Nodo.HasChildNodes) { // Lo buscamos en los hijos del nodo
                BuscarNodo(Nodo, NodoBuscado, ref Valor);
                if (Valor.Length > 0)
                    return;
            }
        }
    }

}

public class Registro {
    public int IdDoc;
    public int IdDocObjeto;
    public int IdDocumento;
    public string FicheroDocumento;
    public string FicheroEmail;
    public string Objeto;
    public string Descrip;
}
