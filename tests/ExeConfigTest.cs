using System;
using System.IO;

// Base of the tests that change the built Ahora_Impresion.exe.config beside the exe: each test puts the file back.
public abstract class ExeConfigTest : IDisposable {
    private readonly string configPath = typeof(General).Assembly.Location + ".config";
    private readonly string original;

    protected ExeConfigTest() {
        original = File.ReadAllText(configPath);
    }

    public virtual void Dispose() {
        File.WriteAllText(configPath, original);
    }

    protected void Replace(string oldText, string newText) {
        File.WriteAllText(configPath, original.Replace(oldText, newText));
    }
}
