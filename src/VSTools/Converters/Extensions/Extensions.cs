/*
 * Helpers over the Visual Studio automation model and MSBuild project files. They flatten a
 * solution into its VSLangProj projects, searching inside entries that are not such projects. They
 * count project items at every depth to size progress, and look projects up by name. They also
 * rewrite a project file's XML so its ProjectTypeGuids list begins with a fixed GUID, finding
 * elements through the two GetChildNodeByName overloads.
 */
using System;
using System.Collections.Generic;
using EnvDTE;
using EnvDTE80;
using System.Xml;
using VSLangProj;

namespace VSTools.Converters.Extensions
{
  public static class Extensions
  {
    /// <summary>
    /// Adds this level's Count to the totals of every item's children, so three top items, one a
    /// folder holding two files, give 3 + 2 = 5.
    /// </summary>
    public static int TotalCount(this ProjectItems projectItems)
    {
      int itemCount = projectItems.Count;
      foreach (ProjectItem projectItem in projectItems)
      {
        itemCount += projectItem.ProjectItems.TotalCount();
      }
      return itemCount;
    }

    /// <summary>
    /// Projects whose Object is not a VSProject, such as solution folders, are not added themselves
    /// but searched through GetSubProjects.
    /// </summary>
    public static IList<VSProject> AllProjects(this Solution2 soln2)
    {
      List<VSProject> projectList = new List<VSProject>();
      foreach (Project project in soln2.Projects)
      {
        VSProject vsProject = project.Object as VSProject;
        if (vsProject == null)
        {
          projectList.AddRange(GetSubProjects(project));
        }
        else
        {
          projectList.Add(vsProject);
        }
      }
      return projectList;
    }

    /// <summary>
    /// Recurses through SubProject items until it reaches VSProject objects; items with no
    /// SubProject are skipped.
    /// </summary>
    private static IEnumerable<VSProject> GetSubProjects(Project project)
    {
      List<VSProject> projectList = new List<VSProject>();
      // An unloaded project has no items to search.
      if (project.ProjectItems == null)
      {
        return projectList;
      }
      foreach (ProjectItem item in project.ProjectItems)
      {
        if (item.SubProject != null)
        {
          VSProject vsProject = item.SubProject.Object as VSProject;
          if (vsProject == null)
          {
            projectList.AddRange(GetSubProjects(item.SubProject));
          }
          else
          {
            projectList.Add(vsProject);
          }
        }
      }

      return projectList;
    }

    /// <summary>
    /// Returns the first project whose Project.Name equals projectName exactly, or null when none
    /// does.
    /// </summary>
    public static VSProject GetProjectByName(this IList<VSProject> projects, string projectName)
    {
      foreach (var project in projects)
      {
        if (project.Project.Name == projectName)
        {
          return project;
        }
      }
      return null;
    }

    /// <summary>
    /// Returns false without saving when there is no Project element, no PropertyGroup holding a
    /// Configuration child, or the GUID is already listed; otherwise it saves the file and returns
    /// true. A group with no ProjectTypeGuids and a Kind of {K} ends up with the GUID, a semicolon
    /// and {K}.
    /// </summary>
    public static bool ConvertToMSTestProject(this VSProject project)
    {
      string projectFileName = project.Project.FileName;
      XmlDocument xmlDocument = new System.Xml.XmlDocument();
      xmlDocument.Load(projectFileName);
      XmlNode projectNode = GetChildNodeByName(xmlDocument.ChildNodes, "ProjectTypeGuids");
      foreach (XmlNode node in xmlDocument.ChildNodes)
      {
        if (node.Name == "Project")
        {
          projectNode = node;
          break;
        }
      }

      if (projectNode == null)
      {
        return false;
      }
      XmlNode propertyGroupNode = null;
      XmlNode configurationNode = null;
      // Only the first PropertyGroup with a Configuration child is used, and configurationNode is
      // kept because a new ProjectTypeGuids element is placed right after it.
      foreach (XmlNode node in projectNode.ChildNodes)
      {
        if (node.Name == "PropertyGroup")
        {
          configurationNode = GetChildNodeByName(node, "Configuration");
          if(configurationNode != null)
          {
            propertyGroupNode = node;
            break;
          }
        }
      }
      if (propertyGroupNode == null)
      {
        return false;
      }
      XmlNode projectTypeGuids = GetChildNodeByName(propertyGroupNode, "ProjectTypeGuids");
      if (projectTypeGuids != null && projectTypeGuids.InnerText.Contains(@"{3AC096D0-A1C2-E12C-1390-A8335801FDAB}"))
      {
        return false;
      }

      if (projectTypeGuids == null)
      {
        // Created in the namespace of its sibling so the new element matches the MSBuild namespace
        // instead of getting an empty xmlns; it starts with the project's language GUID.
        projectTypeGuids = propertyGroupNode.InsertAfter(xmlDocument.CreateNode(XmlNodeType.Element, "ProjectTypeGuids", configurationNode.NamespaceURI), configurationNode);
        projectTypeGuids.InnerText = project.Project.Kind;
      }
      // The test project GUID goes first, ahead of the GUIDs already listed.
      projectTypeGuids.InnerText = @"{3AC096D0-A1C2-E12C-1390-A8335801FDAB};" + projectTypeGuids.InnerText;
      xmlDocument.Save(projectFileName);

      return true;
    }

    /// <summary>
    /// Compares each child's qualified Name and returns the first match, or null.
    /// </summary>
    private static XmlNode GetChildNodeByName(XmlNode node, string childNodeName)
    {
      foreach (XmlNode childNode in node.ChildNodes)
      {
        if (childNode.Name == childNodeName)
        {
          return childNode;
        }
      }
      return null;
    }

    /// <summary>
    /// Same search over a node list, such as the document's top-level nodes.
    /// </summary>
    private static XmlNode GetChildNodeByName(XmlNodeList nodes, string childNodeName)
    {
      foreach (XmlNode node in nodes)
      {
        if (node.Name == childNodeName)
        {
          return node;
        }
      }
      return null;
    }
  }
}
