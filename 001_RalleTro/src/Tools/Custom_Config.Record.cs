/*
 * Wraps a configuration file path; Name shows the file name without extension, or "[DEFAULT]" when
 * the path is a single dash.
 */
namespace RalleTro.Tools
{
    public class Custom_Config
    {
        public string Path { get; set; } = "";

        public string Name
        {
            get
            {
                if (Path == "-")
                    return "[DEFAULT]";
                else
                    return System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        public Custom_Config(string filePath)
        {
            Path = filePath;
        }
    }
}
