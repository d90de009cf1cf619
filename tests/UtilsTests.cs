/*
 * Checks the LORNEVAN cipher round trip, the SQL quoting and null-default helpers, and the zip
 * helpers. Every instance works in its own temporary folder, created in the constructor and
 * deleted with its contents in Dispose, so tests never see each other's files.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

public class UtilsTests : IDisposable {
    // The code splits paths at backslashes, as on Windows; MONO_IOMAP=all maps them under Mono.
    private readonly string dir = Path.Combine(Path.GetTempPath(), "ahora_" + Guid.NewGuid().ToString("N"));

    public UtilsTests() {
        Directory.CreateDirectory(dir);
    }

    public void Dispose() {
        Directory.Delete(dir, true);
    }

    private string NewFile(string name) {
        File.WriteAllText(Path.Combine(dir, name), name);
        // The file is written through a normal path, but the helpers receive the backslash form
        // they expect.
        return dir + "\\" + name;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void CipherRoundTrips(bool doble) {
        var cifrado = new LORNEVANCifrado();
        string enc = "", dec = "", otra = "", err = "";
        // Runs for both values of doble; decrypting with the same key and flag must give back the
        // original text.
        Assert.True(cifrado.LORNEVANCifrar("Texto de prueba 123", "clave", 5, ref enc, ref doble, ref err));
        Assert.NotEqual("Texto de prueba 123", enc);
        Assert.True(cifrado.LORNEVANDescifrar(enc, "clave", ref dec, ref doble, ref err));
        Assert.Equal("Texto de prueba 123", dec);
        cifrado.LORNEVANCifrar("Texto de prueba 123", "otra", 5, ref otra, ref doble, ref err);
        // A different key must give a different ciphertext for the same text.
        Assert.NotEqual(enc, otra);
    }

    [Fact]
    public void SqlHelpers() {
        // Apostrophes are doubled and the text is quoted, while null and DBNull give an empty
        // string.
        Assert.Equal("'O''Brien'", SharedUtils.SQLString("O'Brien"));
        Assert.Equal("", SharedUtils.SQLString(null));
        Assert.Equal("", SharedUtils.SQLString(DBNull.Value));
        // IsNull returns the default for null or DBNull and otherwise converts the value to the
        // default's type, so "12" with 3 gives 12 and 2.25m with 1.5 gives the double 2.25.
        Assert.Equal("x", SharedUtils.IsNull(DBNull.Value, "x"));
        Assert.Equal("5", SharedUtils.IsNull(5, "x"));
        Assert.Equal(3, SharedUtils.IsNull(null, 3));
        Assert.Equal(12, SharedUtils.IsNull("12", 3));
        Assert.Equal(1.5, SharedUtils.IsNull(DBNull.Value, 1.5));
        Assert.Equal(2.25, SharedUtils.IsNull(2.25m, 1.5));
    }

    [Fact]
    public void ComprimirFicheroZipsBesideTheFile() {
        string zip = "", err = "";
        Assert.True(SharedUtils.ComprimirFichero(NewFile("factura.xml"), ref zip, ref err));
        // The zip goes in the same folder, named after the file without its extension.
        Assert.Equal(dir + "\\factura.zip", zip);
        using (var archivo = ZipFile.OpenRead(Path.Combine(dir, "factura.zip")))
            Assert.Equal(new[] { "factura.xml" }, archivo.Entries.Select(e => e.Name));
        // A missing file gives false, with its name in err.
        Assert.False(SharedUtils.ComprimirFichero(dir + "\\falta.xml", ref zip, ref err));
        Assert.Contains("falta.xml", err);
    }

    [Fact]
    public void ComprimirFicherosZipsTheDocumentFiles() {
        var tabla = new DataTable();
        tabla.Columns.Add("RutaFisica");
        tabla.Rows.Add(NewFile("anexo1.pdf"));
        tabla.Rows.Add(NewFile("anexo2.pdf"));
        // A repeated path still gives a single entry in the zip.
        tabla.Rows.Add(dir + "\\anexo2.pdf");
        string zip = "", err = "";
        Assert.True(SharedUtils.ComprimirFicheros(tabla, 42, NewFile("documento.xml"), ref zip, ref err));
        // The zip is named after the document number 42 and also holds the document file itself.
        Assert.Equal(dir + "\\42.zip", zip);
        using (var archivo = ZipFile.OpenRead(Path.Combine(dir, "42.zip")))
            Assert.Equal(new[] { "anexo1.pdf", "anexo2.pdf", "documento.xml" }, archivo.Entries.Select(e => e.Name).OrderBy(n => n));
    }
}
