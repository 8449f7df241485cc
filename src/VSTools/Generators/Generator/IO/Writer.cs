/*
 * Builds text in memory line by line, swaps placeholder markers with Replace, and saves the text
 * with WriteToFile after creating the target folder. The buffer keeps growing across calls and
 * across saves until Clear empties it.
 */
using System;
using System.IO;
using VSTools.Generators.Generator.Interfaces;

namespace VSTools.Generators.Generator.IO
{
    public class Writer : IWriter
    {
        private string _Data = "";
        
        public void AddLine()
        {
            _Data += Environment.NewLine;
        }

        public void AddLine(string message)
        {
            _Data += message + Environment.NewLine;
        }

        public void Clear()
        {
            _Data = "";
        }

        public void WriteToFile(string path)
        {
            var pos = path.LastIndexOf('\\');
            CreateDirectories(path.Substring(0, pos + 1));
            var writer = new StreamWriter(path);
            writer.Write(_Data);
            writer.Close();
        }

        public void Replace(string replacethis, string withthis)
        {
            _Data = _Data.Replace(replacethis, withthis);
        }
        
        private static void CreateDirectories(string directory)
        {
            if (Directory.Exists(directory))
                return;
            Directory.CreateDirectory(directory);
        }
    }
}
