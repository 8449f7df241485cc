/*
 * Contract for collecting output lines, substituting text in them, clearing them, and writing them
 * to a file path.
 */
namespace VSTools.Generators.Generator.Interfaces
{
    public interface IWriter
    {
        void AddLine();
        void AddLine(string message);
        void Clear();
        void WriteToFile(string path);
        void Replace(string replacethis, string withthis);
    }
}
