// Starts an add-in as the host does: reads its manifest, loads the named assembly by path from the
// manifest's folder, creates the named class and calls its OnStartup; then prints the load
// contexts that hold the assembly and the add-in's log. Usage: AddInHost <manifest.addin>
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;

var addIn = XDocument.Load(args[0]).Root!.Element("AddIn")!;
var assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0]))!, addIn.Element("Assembly")!.Value));
var application = (IExternalApplication)assembly.CreateInstance(addIn.Element("FullClassName")!.Value)!;
Console.WriteLine("OnStartup: " + application.OnStartup(new UIControlledApplication(new ControlledApplication())));
foreach (var context in AssemblyLoadContext.All.Where(c => c.Assemblies.Any(a => a.GetName().Name == assembly.GetName().Name)))
    Console.WriteLine("loaded in " + context);
var logs = new DirectoryInfo(Path.Combine(Path.GetTempPath(), "Act-3D", "LorderoPlugin", "Revit"));
foreach (var log in logs.Exists ? logs.GetFiles($"*_{Environment.ProcessId}.log") : [])
    Console.Write(File.ReadAllText(log.FullName));
