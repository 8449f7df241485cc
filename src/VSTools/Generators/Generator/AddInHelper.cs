/*
 * Finds classes in a Visual Studio code model. GetCodeClasses collects the classes that sit
 * directly inside namespaces at the given level, GetCodeClass takes the first of these or null,
 * and FindClass returns an element by exact name from the given level only.
 */
using System.Collections.Generic;
using EnvDTE;
using System.Collections;

namespace VSTools.Generators.Generator
{
    public class AddInHelper
    {
        public static CodeClass GetCodeClass(CodeElements elements)
        {
            var classes = GetCodeClasses(elements);
            return classes.Count > 0 ? classes[0] : null;
        }

        public static IList<CodeClass> GetCodeClasses(CodeElements elements)
        {
            IList<CodeClass> classes = new List<CodeClass>();
            // Only classes one level inside a namespace count; a class outside any namespace or
            // nested in another class is skipped.
            foreach (CodeElement element in elements)
            {
                if (element.Kind == EnvDTE.vsCMElement.vsCMElementNamespace)
                {
                    foreach (CodeElement child in element.Children)
                        if (child.Kind == EnvDTE.vsCMElement.vsCMElementClass)
                            classes.Add((CodeClass)child);
                }

            }
            return classes;
        }

        /// <summary>
        /// Nested elements are not searched, and the first element of any kind with that exact name
        /// is returned.
        /// </summary>
        public static CodeElement FindClass(string name, CodeElements elements)
        {
            foreach (CodeElement element in elements)
            {
                if (element.Name == name)
                {
                    return element;
                }
            }
            return null;
        }
    }
}
