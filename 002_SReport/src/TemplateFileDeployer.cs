using System;
using System.IO;

namespace S_Report
{
    /// <summary>
    /// Copies the template files shipped beside the program (the virtual C2 models used for C2 ISO
    /// creation) into the user's S-Report folder under My Documents, where the jobs read them.
    /// </summary>
    public static class TemplateFileDeployer
    {
        public static readonly string[] TemplateNames = { "TEN PCF.C2", "TEN PCF_X.C2", "TEN PCF_Z.C2" };

        public static string SourceFolder { get; } = AppDomain.CurrentDomain.BaseDirectory;

        public static string TargetFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "S-Report", "Templates");

        /// <summary>
        /// Copies each template that exists in SourceFolder; an existing copy is replaced only when
        /// overwrite is set. Returns the number of files copied.
        /// </summary>
        public static int DeployToMyDocuments(bool overwrite = false)
        {
            int copied = 0;
            try
            {
                Directory.CreateDirectory(TargetFolder);
            }
            catch (Exception) { return 0; }

            foreach (string name in TemplateNames)
            {
                string source = Path.Combine(SourceFolder, name);
                string target = Path.Combine(TargetFolder, name);
                if (!File.Exists(source)) continue;
                if (File.Exists(target) && !overwrite) continue;
                try
                {
                    File.Copy(source, target, true);
                    copied++;
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
            return copied;
        }
    }
}
