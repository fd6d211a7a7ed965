namespace AIO_App.Helpers
{
    public static class MoveDirectory
    {
        /// <summary>
        /// Moves every file and subfolder of source into target, merging with what target
        /// already holds (files of the same name are replaced), then removes source.
        /// </summary>
        public static void MoveDir(string source, string target)
        {
            Directory.CreateDirectory(target);

            foreach (var file in Directory.GetFiles(source))
            {
                File.Move(file, Path.Combine(target, Path.GetFileName(file)), true);
            }

            foreach (var dir in Directory.GetDirectories(source))
            {
                MoveDir(dir, Path.Combine(target, Path.GetFileName(dir)));
            }

            Directory.Delete(source);
        }
    }
}
