// Stand-in for Visual Studio's automation model (EnvDTE) in the stand-in IDE (stubs/VsIde): the
// real EnvDTE interfaces, each answered by a remoting proxy that knows only the members GroveKit
// calls. Paths come back in Windows form (backslashes), as Visual Studio gives them.
using System;
using System.CodeDom;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VsIde
{
	/// <summary>
	/// An object of an EnvDTE interface that answers from a table of member names ("get_" left
	/// off): a value, or an Answer run with the call's arguments. Any other member throws.
	/// </summary>
	public class Stand : RealProxy, IRemotingTypeInfo
	{
		public delegate object Answer(object[] args);
		private ArrayList types=new ArrayList();
		private Hashtable answers=new Hashtable();

		private Stand(Type type, Type also, object[] pairs) : base(type)
		{
			types.Add(type);
			types.AddRange(type.GetInterfaces());
			if(also!=null)
				types.Add(also);
			for(int i=0;i<pairs.Length;i+=2)
				answers[pairs[i]]=pairs[i+1];
		}

		/// <summary>Also names a second interface the object is cast to, e.g. CodeElement.</summary>
		public static object Make(Type type, Type also, params object[] pairs)
		{
			return new Stand(type, also, pairs).GetTransparentProxy();
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call=(IMethodCallMessage)msg;
			if(call.MethodBase.DeclaringType==typeof(object))
				return new ReturnMessage(call.MethodBase.Invoke(this, call.Args), null, 0, call.LogicalCallContext, call);
			string name=call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
			if(!answers.ContainsKey(name))
				return new ReturnMessage(new NotImplementedException(GetProxiedType().Name+"."+call.MethodName), call);
			object answer=answers[name];
			if(answer is Answer)
				answer=((Answer)answer)(call.Args);
			return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
		}

		public bool CanCastTo(Type fromType, object o)
		{
			return types.Contains(fromType);
		}

		public string TypeName
		{
			get { return GetProxiedType().FullName; }
			set { }
		}
	}

	/// <summary>
	/// The IDE's EnvDTE._DTE (Object): one selected project or project folder and one selected
	/// class, a status bar, and the files added to the project through AddFromFile.
	/// </summary>
	public class Dte
	{
		public delegate void Note(string text);
		public readonly EnvDTE._DTE Object;
		public ArrayList Added=new ArrayList();
		public string StatusText;
		public Note StatusChanged, FileAdded;

		/// <summary>
		/// projectOrFolder is a project's directory (holding its *.csproj) or a folder below one;
		/// selectedClass becomes the selected CodeClass.
		/// </summary>
		public Dte(string projectOrFolder, Type selectedClass)
		{
			string dir=Path.GetFullPath(projectOrFolder).TrimEnd('/');
			string projectDir=dir;
			while(Directory.GetFiles(projectDir, "*.csproj").Length==0)
				projectDir=Path.GetDirectoryName(projectDir);
			string projectFile=Directory.GetFiles(projectDir, "*.csproj")[0];
			object items=Stand.Make(typeof(EnvDTE.ProjectItems), null, "AddFromFile", new Stand.Answer(AddFromFile));
			object project=Stand.Make(typeof(EnvDTE.Project), null, "Name", Path.GetFileNameWithoutExtension(projectFile),
				"FullName", projectFile.Replace('/', '\\'), "ProjectItems", items);
			object folder=dir==projectDir ? null : Stand.Make(typeof(EnvDTE.ProjectItem), null, "Name", Path.GetFileName(dir),
				"FileNames", dir.Replace('/', '\\')+"\\", "ContainingProject", project, "ProjectItems", items);
			object selected=Stand.Make(typeof(EnvDTE.SelectedItem), null, "Project", folder==null ? project : null, "ProjectItem", folder,
				"Name", Path.GetFileName(dir));
			object codeClass=CodeClassOf(selectedClass);
			object container=Stand.Make(typeof(EnvDTE.SelectionContainer), null, "Count", 1, "Item", new Stand.Answer(a => codeClass));
			object selectedItems=Stand.Make(typeof(EnvDTE.SelectedItems), null, "Count", 1, "Item", new Stand.Answer(a => selected),
				"SelectionContainer", container);
			object statusBar=Stand.Make(typeof(EnvDTE.StatusBar), null, "Text", new Stand.Answer(a => StatusText),
				"set_Text", new Stand.Answer(SetStatus));
			object dte=null;
			dte=Stand.Make(typeof(EnvDTE._DTE), null, "DTE", new Stand.Answer(a => dte), "StatusBar", statusBar,
				"SelectedItems", selectedItems);
			Object=(EnvDTE._DTE)dte;
		}

		private object AddFromFile(object[] args)
		{
			string file=(string)args[0];
			Added.Add(file);
			if(FileAdded!=null)
				FileAdded(file);
			return Stand.Make(typeof(EnvDTE.ProjectItem), null, "Name", file.Substring(file.LastIndexOfAny(new char[] {'\\', '/'})+1));
		}

		private object SetStatus(object[] args)
		{
			StatusText=(string)args[0];
			if(StatusChanged!=null)
				StatusChanged(StatusText);
			return null;
		}

		/// <summary>
		/// A CodeClass of a compiled type: fields, properties (with type and attributes) and
		/// methods, in that order.
		/// </summary>
		public static EnvDTE.CodeClass CodeClassOf(Type type)
		{
			BindingFlags declared=BindingFlags.DeclaredOnly|BindingFlags.Public|BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.Static;
			ArrayList members=new ArrayList();
			foreach(FieldInfo f in type.GetFields(declared))
				members.Add(Element(typeof(EnvDTE.CodeVariable), f.Name));
			foreach(PropertyInfo p in type.GetProperties(declared))
			{
				ArrayList attributes=new ArrayList();
				foreach(CustomAttributeData d in CustomAttributeData.GetCustomAttributes(p))
				{
					string name=d.Constructor.DeclaringType.Name;
					attributes.Add(Element(typeof(EnvDTE.CodeAttribute), name.EndsWith("Attribute") ? name.Substring(0, name.Length-9) : name));
				}
				string typeName=new Microsoft.CSharp.CSharpCodeProvider().GetTypeOutput(new CodeTypeReference(p.PropertyType));
				members.Add(Element(typeof(EnvDTE.CodeProperty), p.Name, "Type", Stand.Make(typeof(EnvDTE.CodeTypeRef), null, "AsString", typeName),
					"Attributes", Elements(attributes)));
			}
			foreach(MethodInfo m in type.GetMethods(declared))
				if(!m.IsSpecialName)
					members.Add(Element(typeof(EnvDTE.CodeFunction), m.Name));
			return (EnvDTE.CodeClass)Element(typeof(EnvDTE.CodeClass), type.Name, "FullName", type.FullName, "Members", Elements(members));
		}

		private static object Element(Type kind, string name, params object[] more)
		{
			ArrayList pairs=new ArrayList(more);
			pairs.Add("Name");
			pairs.Add(name);
			return Stand.Make(kind, typeof(EnvDTE.CodeElement), pairs.ToArray());
		}

		private static object Elements(ArrayList list)
		{
			return Stand.Make(typeof(EnvDTE.CodeElements), null, "Count", list.Count, "Item", new Stand.Answer(a => list[(int)a[0]-1]));
		}
	}
}
