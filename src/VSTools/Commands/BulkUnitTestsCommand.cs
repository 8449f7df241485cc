/*
 * Runs the MSTest unit test generator over every open C# document in one command. Enabled requires
 * a solution, an active document and at least one open document whose Language is "CSharp".
 * Execute collects those documents into a list, asks for confirmation when the active document
 * itself is not C#, then passes each one to a fresh UnitTestGenerator. Any exception stops the
 * loop and is shown in a message box naming the document being processed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE80;
using VS.AddIn;

namespace VSTools.Commands
{
    using EnvDTE;
    using Generators.UnitTests;

    public class BulkUnitTestsCommand : ApplicationCommand
    {
        public BulkUnitTestsCommand(EnvDTE80.DTE2 application)
            : base(application)
        {
        }

        public override string Name
        {
            get { return "BulkUnitTests"; }
        }

        public override string DisplayName
        {
            get { return "Bulk Unit Tests"; }
        }

        public override string ToolTip
        {
            get { return "Generates Unit Tests in Bulk"; }
        }

        public override bool Visible
        {
            get { return true; }
        }

        public override bool Enabled
        {
            get
            {
                return _Application.Solution != null &&
                    _Application.ActiveDocument != null &&
                       ContainsCSharpDoc(_Application.Documents);
            }
        }

        public override void Execute()
        {
            // Holds the name of the document being processed so the error message can name it; it
            // stays "Unknown" if the failure happens before the loop.
            var documentName = "Unknown";
            try
            {
                var documents = CSharpDocuments(_Application.Documents);
                if (documents.Count == 0)
                {
                    MessageBox.Show("This bulk unit test creator generates a unit test for every CSharp document you have open.  No open CSharp documents were found.  Please open a CSharp document and try again.");
                    return;
                }

                // The prompt appears only when the active document is not C#; any answer other
                // than Yes cancels before anything is generated.
                if (_Application.ActiveDocument.Language != "CSharp" &&
                    DialogResult.Yes != MessageBox.Show("This bulk unit test creator generates a unit test for every CSharp document you have open.  If you have alot of documents open this process could take a long time.  Are you sure you want to proceed?", "Are you sure?", MessageBoxButtons.YesNo))
                    return;

                foreach (var document in documents)
                {
                    documentName = document.Name;
                    // A new generator is created for each document, and every one is set to MSTest
                    // output.
                    var genUnit = new UnitTestGenerator(_Application,  UnitTestTypeEnum.MSTest);
                    genUnit.Generate(document);
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(String.Concat("Exception running bulk unit test generator on document (", documentName, "): ", ex.Message));
            }
        }

        /// <summary>
        /// Stops at the first document whose Language is "CSharp"; an empty collection gives false.
        /// </summary>
        static bool ContainsCSharpDoc(Documents documents)
        {
            foreach (Document doc in documents)
            {
                if (doc.Language == "CSharp")
                    return true;
            }
            return false;
        }

        static IList<Document> CSharpDocuments(Documents documents)
        {
            var csdocuments = new List<Document>();
            foreach (Document doc in documents)
            {
                if (doc.Language == "CSharp")
                    csdocuments.Add(doc);
            }
            return csdocuments;
        }
    }
}
