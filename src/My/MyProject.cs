namespace My {
    // What C# does not generate of Visual Basic's My project: the application, whose Info.DirectoryPath is the exe's folder.
    internal static class MyProject {
        private static readonly global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase application = new global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase();

        internal static global::Microsoft.VisualBasic.ApplicationServices.ApplicationBase Application {
            get {
                return application;
            }
        }
    }
}
