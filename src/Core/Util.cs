/*
 * FindUp walks from a directory through its parents up to the filesystem root and throws when no
 * level holds the file. FirstValue picks a fallback among candidates.
 */
namespace PribeVo.Core
{
    public static class Util
    {
        /// <summary>
        /// The path of the nearest fileName in directory or one of its ancestors.
        /// </summary>
        public static string FindUp(string directory, string fileName)
        {
            for (var current = new DirectoryInfo(directory); current != null; current = current.Parent)
            {
                var path = Path.Combine(current.FullName, fileName);
                if (File.Exists(path))
                {
                    return path;
                }
            }
            throw new FileNotFoundException($"No {fileName} found in {directory} or above", fileName);
        }

        public static string FirstValue(params string[] values)
        {
            // Null and empty strings are both skipped, so `FirstValue(null, "", "x")` gives "x";
            // with no non-empty value it returns null.
            return values.FirstOrDefault(value => !string.IsNullOrEmpty(value));
        }
    }
}
