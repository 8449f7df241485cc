// Stand-in for Visual Studio: the code model of a project's C# files, computed by Roslyn from the
// text of each file. Elements hold points into the text and find their syntax again after edits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace VSHost
{
    public class FileCodeModel
    {
        static readonly Dictionary<Project, KeyValuePair<int, CSharpCompilation>> _Compilations = new Dictionary<Project, KeyValuePair<int, CSharpCompilation>>();
        SyntaxTree _Tree;
        int _Version = -1;

        public FileCodeModel(ProjectItem item)
        {
            Item = item;
        }

        public string[] ComNames
        {
            get { return new[] { "FileCodeModel", "FileCodeModel2" }; }
        }

        public ProjectItem Item { get; private set; }

        public TextBuffer Buffer
        {
            get { return Item.Buffer; }
        }

        public string Language
        {
            get { return CodeModelLanguageConstants.vsCMLanguageCSharp; }
        }

        public SyntaxTree Tree
        {
            get
            {
                if (_Version != Buffer.Version || _Tree == null)
                {
                    _Tree = CSharpSyntaxTree.ParseText(Buffer.Text, path: Item.Path);
                    _Version = Buffer.Version;
                }
                return _Tree;
            }
        }

        public ComCollection CodeElements
        {
            get { return Elements(Tree.GetRoot()); }
        }

        /// <summary>
        /// The project's files compiled together, with mscorlib, System, System.Core and the
        /// project's HintPath references, give the types.
        /// </summary>
        public SemanticModel Semantic
        {
            get
            {
                var project = Item.ContainingProject;
                KeyValuePair<int, CSharpCompilation> cached;
                var tree = Tree;
                if (!_Compilations.TryGetValue(project, out cached) || cached.Key != TextBuffer.Edits || !cached.Value.SyntaxTrees.Contains(tree))
                {
                    var trees = project.AllItems().Select(i => i.FileCodeModel).Where(m => m != null && File.Exists(m.Item.Path)).Select(m => m.Tree);
                    var references = new[] { typeof(object), typeof(Uri), typeof(Enumerable) }.Select(t => t.Assembly.Location)
                        .Concat(project.Load().GetElementsByTagName("HintPath", Project.MSBuild).Cast<System.Xml.XmlElement>()
                            .Select(h => Paths.Unix(Path.Combine(project.Directory, h.InnerText.Replace('\\', '/')))).Where(File.Exists))
                        .Select(p => MetadataReference.CreateFromFile(p));
                    cached = new KeyValuePair<int, CSharpCompilation>(TextBuffer.Edits, CSharpCompilation.Create(project.Name, trees, references));
                    _Compilations[project] = cached;
                }
                return cached.Value.GetSemanticModel(tree);
            }
        }

        public FileCodeModel ModelOf(SyntaxTree tree)
        {
            return Item.ContainingProject.AllItems().Select(i => i.FileCodeModel).FirstOrDefault(m => m != null && m.Tree == tree);
        }

        public ComCollection Elements(SyntaxNode node)
        {
            var children = new List<CodeElement>();
            var member = node as MemberDeclarationSyntax;
            if (member != null && !(member is BaseNamespaceDeclarationSyntax))
                children.AddRange(member.AttributeLists.SelectMany(l => l.Attributes).Select(a => new CodeElement(this, a)));
            if (node is CompilationUnitSyntax || node is BaseNamespaceDeclarationSyntax)
            {
                var usings = node is CompilationUnitSyntax ? ((CompilationUnitSyntax)node).Usings : ((BaseNamespaceDeclarationSyntax)node).Usings;
                children.AddRange(usings.Select(u => new CodeElement(this, u)));
            }
            if (node is BaseMethodDeclarationSyntax)
                children.AddRange(((BaseMethodDeclarationSyntax)node).ParameterList.Parameters.Select(p => new CodeElement(this, p)));
            // Only namespaces, classes, properties and methods other than operators become child
            // elements, along with the attributes, usings and parameters added above. Visual
            // Studio's code model also lists interfaces, structs, enums, delegates, fields, events
            // and operators, and this stub leaves all of them out.
            children.AddRange(node.ChildNodes().Where(n => n is BaseNamespaceDeclarationSyntax || n is ClassDeclarationSyntax || n is BaseMethodDeclarationSyntax && !(n is OperatorDeclarationSyntax) || n is PropertyDeclarationSyntax)
                .Select(n => new CodeElement(this, n)));
            return new ComCollection(children, "CodeElements");
        }

        /// <summary>
        /// The innermost syntax of the given kind at an offset of the current text.
        /// </summary>
        public SyntaxNode Find(int offset, Type syntax)
        {
            return Tree.GetRoot().FindToken(offset).Parent.AncestorsAndSelf().FirstOrDefault(syntax.IsInstanceOfType);
        }

        public CodeElement ElementAt<T>(int offset) where T : SyntaxNode
        {
            return new CodeElement(this, Find(offset, typeof(T)));
        }

        /// <summary>
        /// With Position 0 the using goes before the first existing using, and with any other value
        /// it goes after the last. Visual Studio also accepts a code element as Position and
        /// inserts after that element, but this stub treats one like -1 and appends.
        /// </summary>
        public CodeElement AddImport(string Name, object Position, string Alias)
        {
            var text = "using " + (string.IsNullOrEmpty(Alias) ? "" : Alias + " = ") + Name + ";";
            var usings = ((CompilationUnitSyntax)Tree.GetRoot()).Usings;
            int at;
            if (usings.Count > 0 && !(Position is int && (int)Position == 0))
            {
                at = usings.Last().Span.End + Buffer.NewLine.Length;
                Buffer.Replace(usings.Last().Span.End, 0, Buffer.NewLine + text);
            }
            else
            {
                at = usings.Count > 0 ? usings[0].SpanStart : 0;
                Buffer.Replace(at, 0, text + Buffer.NewLine);
            }
            return ElementAt<UsingDirectiveSyntax>(at);
        }
    }

    public class CodeElement
    {
        readonly FileCodeModel _File;
        readonly Marker _Start;
        readonly Marker _End;
        readonly Type _Syntax;
        readonly ISymbol _Symbol;

        public CodeElement(FileCodeModel file, SyntaxNode node)
        {
            _File = file;
            _Syntax = node.GetType();
            _Start = file.Buffer.Mark(node.SpanStart, true);
            _End = file.Buffer.Mark(node.Span.End, false);
            Kind = KindOf(node);
        }

        /// <summary>
        /// An element known only by its symbol: a type or namespace outside the project's files.
        /// </summary>
        public CodeElement(ISymbol symbol)
        {
            _Symbol = symbol;
            Kind = symbol is INamespaceSymbol ? vsCMElement.vsCMElementNamespace
                 : ((ITypeSymbol)symbol).TypeKind == TypeKind.Interface ? vsCMElement.vsCMElementInterface : vsCMElement.vsCMElementClass;
        }

        static vsCMElement KindOf(SyntaxNode node)
        {
            if (node is UsingDirectiveSyntax) return vsCMElement.vsCMElementImportStmt;
            if (node is BaseNamespaceDeclarationSyntax) return vsCMElement.vsCMElementNamespace;
            if (node is ClassDeclarationSyntax) return vsCMElement.vsCMElementClass;
            if (node is PropertyDeclarationSyntax) return vsCMElement.vsCMElementProperty;
            if (node is ParameterSyntax) return vsCMElement.vsCMElementParameter;
            if (node is AttributeSyntax) return vsCMElement.vsCMElementAttribute;
            if (node is AttributeArgumentSyntax) return vsCMElement.vsCMElementOther;
            return vsCMElement.vsCMElementFunction;
        }

        public string[] ComNames
        {
            get
            {
                switch (Kind)
                {
                    case vsCMElement.vsCMElementImportStmt: return new[] { "CodeElement", "CodeImport" };
                    case vsCMElement.vsCMElementNamespace: return new[] { "CodeElement", "CodeNamespace" };
                    case vsCMElement.vsCMElementClass: return new[] { "CodeElement", "CodeType", "CodeClass", "CodeClass2" };
                    case vsCMElement.vsCMElementInterface: return new[] { "CodeElement", "CodeType", "CodeInterface" };
                    case vsCMElement.vsCMElementProperty: return new[] { "CodeElement", "CodeProperty", "CodeProperty2" };
                    case vsCMElement.vsCMElementParameter: return new[] { "CodeElement", "CodeParameter", "CodeParameter2" };
                    case vsCMElement.vsCMElementAttribute: return new[] { "CodeElement", "CodeAttribute", "CodeAttribute2" };
                    case vsCMElement.vsCMElementOther: return new[] { "CodeElement", "CodeAttributeArgument" };
                    default: return new[] { "CodeElement", "CodeFunction", "CodeFunction2" };
                }
            }
        }

        public vsCMElement Kind { get; private set; }

        SyntaxNode Node
        {
            get { return _File.Find(_Start.Offset, _Syntax); }
        }

        ISymbol Symbol
        {
            get { return _Symbol ?? _File.Semantic.GetDeclaredSymbol(Node); }
        }

        TextBuffer Buffer
        {
            get { return _File.Buffer; }
        }

        public string Name
        {
            get
            {
                if (_Symbol != null)
                    return _Symbol.Name;
                var node = Node;
                if (node is UsingDirectiveSyntax) return ((UsingDirectiveSyntax)node).Name.ToString();
                if (node is BaseNamespaceDeclarationSyntax) return ((BaseNamespaceDeclarationSyntax)node).Name.ToString();
                if (node is AttributeSyntax) return ((AttributeSyntax)node).Name.ToString();
                if (node is AttributeArgumentSyntax)
                {
                    var argument = (AttributeArgumentSyntax)node;
                    return argument.NameEquals != null ? argument.NameEquals.Name.ToString() : argument.NameColon != null ? argument.NameColon.Name.ToString() : "";
                }
                if (node is ConstructorDeclarationSyntax) return ((ConstructorDeclarationSyntax)node).Identifier.Text;
                if (node is AccessorDeclarationSyntax) return ((AccessorDeclarationSyntax)node).Keyword.Text;
                return Symbol.Name;
            }
            set
            {
                var node = Node;
                if (node is AttributeSyntax)
                {
                    var name = ((AttributeSyntax)node).Name.Span;
                    Buffer.Replace(name.Start, name.Length, value);
                    return;
                }
                var argument = (AttributeArgumentSyntax)node;
                var named = (SyntaxNode)argument.NameEquals ?? argument.NameColon;
                if (named != null && value == "")
                    Buffer.Replace(named.SpanStart, argument.Expression.SpanStart - named.SpanStart, "");
                else if (argument.NameEquals != null)
                    Buffer.Replace(argument.NameEquals.Name.SpanStart, argument.NameEquals.Name.Span.Length, value);
                else if (value != "")
                    Buffer.Replace(argument.Expression.SpanStart, 0, value + " = ");
            }
        }

        public string FullName
        {
            get
            {
                var symbol = Symbol;
                return symbol != null ? symbol.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat) : Name;
            }
        }

        public ProjectItem ProjectItem
        {
            get { return _File == null ? null : _File.Item; }
        }

        public vsCMInfoLocation InfoLocation
        {
            get { return _File != null || _Symbol.Locations.Any(l => l.IsInSource) ? vsCMInfoLocation.vsCMInfoLocationProject : vsCMInfoLocation.vsCMInfoLocationExternal; }
        }

        public ComCollection Children
        {
            get { return _File == null ? new ComCollection(new List<CodeElement>(), "CodeElements") : _File.Elements(Node); }
        }

        public Point StartPoint
        {
            get { return new Point(Buffer, _Start.Offset); }
        }

        public Point EndPoint
        {
            get { return new Point(Buffer, _End.Offset); }
        }

        /// <summary>
        /// Part is ignored, so every part gives the element's start. Visual Studio returns the
        /// start of the requested part, for example the start of the body for vsCMPartBody.
        /// </summary>
        public Point GetStartPoint(object Part)
        {
            return StartPoint;
        }

        /// <summary>
        /// Part is ignored here too, so every part gives the element's end, unlike Visual Studio,
        /// which returns the end of the requested part.
        /// </summary>
        public Point GetEndPoint(object Part)
        {
            return EndPoint;
        }

        /// <summary>
        /// The imported name of an import; the containing namespace of a type.
        /// </summary>
        public object Namespace
        {
            get
            {
                if (Kind == vsCMElement.vsCMElementImportStmt)
                    return Name;
                if (_Symbol != null)
                    return new CodeElement(_Symbol.ContainingNamespace);
                var space = Node.Ancestors().OfType<BaseNamespaceDeclarationSyntax>().FirstOrDefault();
                return space != null ? new CodeElement(_File, space) : new CodeElement(Symbol.ContainingNamespace);
            }
        }

        public string Alias
        {
            get
            {
                var alias = ((UsingDirectiveSyntax)Node).Alias;
                return alias == null ? "" : alias.Name.ToString();
            }
            set
            {
                var node = (UsingDirectiveSyntax)Node;
                if (node.Alias != null)
                    Buffer.Replace(node.Alias.Name.SpanStart, node.Alias.Name.Span.Length, value);
                else
                    Buffer.Replace(node.Name.SpanStart, 0, value + " = ");
            }
        }

        public static CodeElement OfType(ITypeSymbol type, FileCodeModel near)
        {
            var source = type.DeclaringSyntaxReferences.FirstOrDefault();
            var file = source == null || near == null ? null : near.ModelOf(source.SyntaxTree);
            return file != null ? new CodeElement(file, source.GetSyntax()) : new CodeElement(type);
        }

        public ComCollection Bases
        {
            get
            {
                var type = (ITypeSymbol)Symbol;
                var bases = type.BaseType == null ? new List<CodeElement>() : new List<CodeElement> { OfType(type.BaseType, _File) };
                return new ComCollection(bases, "CodeElements");
            }
        }

        public bool IsAbstract
        {
            get { return Symbol.IsAbstract; }
        }

        public vsCMAccess Access
        {
            get
            {
                switch (Symbol.DeclaredAccessibility)
                {
                    case Accessibility.Public: return vsCMAccess.vsCMAccessPublic;
                    case Accessibility.Protected: return vsCMAccess.vsCMAccessProtected;
                    case Accessibility.Internal: return vsCMAccess.vsCMAccessProject;
                    case Accessibility.ProtectedOrInternal: return vsCMAccess.vsCMAccessProjectOrProtected;
                    default: return vsCMAccess.vsCMAccessPrivate;
                }
            }
        }

        /// <summary>
        /// Only constructors and property accessors are told apart here. Visual Studio reports
        /// further kinds, such as destructors, and this stub returns vsCMFunctionFunction for all
        /// of them.
        /// </summary>
        public vsCMFunction FunctionKind
        {
            get
            {
                var method = (IMethodSymbol)Symbol;
                switch (method.MethodKind)
                {
                    case MethodKind.Constructor: return vsCMFunction.vsCMFunctionConstructor;
                    case MethodKind.PropertyGet: return vsCMFunction.vsCMFunctionPropertyGet;
                    case MethodKind.PropertySet: return vsCMFunction.vsCMFunctionPropertySet;
                    default: return vsCMFunction.vsCMFunctionFunction;
                }
            }
        }

        public ComCollection Parameters
        {
            get { return new ComCollection(((BaseMethodDeclarationSyntax)Node).ParameterList.Parameters.Select(p => new CodeElement(_File, p)).ToList(), "CodeElements"); }
        }

        public CodeTypeRef Type
        {
            get
            {
                var symbol = Symbol;
                var type = symbol is IMethodSymbol ? ((IMethodSymbol)symbol).ReturnType : symbol is IPropertySymbol ? ((IPropertySymbol)symbol).Type : ((IParameterSymbol)symbol).Type;
                return new CodeTypeRef(type, _File);
            }
        }

        public CodeElement Getter
        {
            get { return Accessor(SyntaxKind.GetAccessorDeclaration); }
        }

        public CodeElement Setter
        {
            get { return Accessor(SyntaxKind.SetAccessorDeclaration); }
        }

        CodeElement Accessor(SyntaxKind kind)
        {
            var list = ((PropertyDeclarationSyntax)Node).AccessorList;
            var accessor = list == null ? null : list.Accessors.FirstOrDefault(a => a.IsKind(kind));
            return accessor == null ? (kind == SyntaxKind.GetAccessorDeclaration && list == null ? new CodeElement(_File, Node) { Kind = vsCMElement.vsCMElementFunction } : null) : new CodeElement(_File, accessor);
        }

        public object Parent
        {
            get
            {
                var owner = Node.Parent.AncestorsAndSelf().FirstOrDefault(n => n is MemberDeclarationSyntax || n is AttributeSyntax);
                return owner == null ? null : new CodeElement(_File, owner);
            }
        }

        public ComCollection Arguments
        {
            get
            {
                var list = ((AttributeSyntax)Node).ArgumentList;
                return new ComCollection(list == null ? new List<CodeElement>() : list.Arguments.Select(a => new CodeElement(_File, a)).ToList(), "CodeElements");
            }
        }

        public string Value
        {
            get { return ((AttributeArgumentSyntax)Node).Expression.ToString(); }
        }

        /// <summary>
        /// A new attribute goes on its own line, after the member's other attributes.
        /// </summary>
        public CodeElement AddAttribute(string Name, string Value, object Position)
        {
            // Position is ignored, and the new attribute always goes after the existing ones,
            // unlike Visual Studio, which uses Position to place it among them.
            var member = (MemberDeclarationSyntax)Node;
            var token = member.AttributeLists.Count > 0 ? member.AttributeLists.Last().GetLastToken().GetNextToken() : member.GetFirstToken();
            var lineStart = Buffer.Text.LastIndexOf('\n', Math.Max(0, token.SpanStart - 1)) + 1;
            var indent = Buffer.Text.Substring(lineStart, token.SpanStart - lineStart);
            Buffer.Replace(token.SpanStart, 0, "[" + Name + (string.IsNullOrEmpty(Value) ? "" : "(" + Value + ")") + "]" + Buffer.NewLine + indent);
            return _File.ElementAt<AttributeSyntax>(token.SpanStart + 1);
        }

        /// <summary>
        /// Position is ignored, and the argument is always appended last, unlike Visual Studio,
        /// which uses Position to place it among the existing arguments.
        /// </summary>
        public CodeElement AddArgument(string Value, object Name, object Position)
        {
            var attribute = (AttributeSyntax)Node;
            var text = (Name is string && (string)Name != "" ? Name + " = " : "") + Value;
            int at;
            if (attribute.ArgumentList == null)
            {
                at = attribute.Name.Span.End + 1;
                Buffer.Replace(attribute.Name.Span.End, 0, "(" + text + ")");
            }
            else
            {
                var close = attribute.ArgumentList.CloseParenToken.SpanStart;
                var comma = attribute.ArgumentList.Arguments.Count > 0 ? ", " : "";
                at = close + comma.Length;
                Buffer.Replace(close, 0, comma + text);
            }
            return _File.ElementAt<AttributeArgumentSyntax>(at);
        }
    }

    public class CodeTypeRef
    {
        static readonly SymbolDisplayFormat _FullName = new SymbolDisplayFormat(
            typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
            genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters);
        readonly ITypeSymbol _Type;
        readonly FileCodeModel _File;

        public CodeTypeRef(ITypeSymbol type, FileCodeModel file)
        {
            _Type = type;
            _File = file;
        }

        public string[] ComNames
        {
            get { return new[] { "CodeTypeRef", "CodeTypeRef2" }; }
        }

        public string AsString
        {
            get { return _Type.ToDisplayString(SymbolDisplayFormat.CSharpErrorMessageFormat); }
        }

        public string AsFullName
        {
            get { return _Type.ToDisplayString(_FullName); }
        }

        public CodeElement CodeType
        {
            get { return CodeElement.OfType(_Type, _File); }
        }
    }
}
