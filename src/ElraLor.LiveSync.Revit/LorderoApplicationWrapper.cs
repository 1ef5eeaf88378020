/*
 * Loads a second copy of the plugin assembly into an isolated AssemblyLoadContext, resolves its
 * dependencies from the plugin's own location, and forwards Revit's startup and shutdown calls to
 * the LorderoApplication created there. FindApplication returns that inner instance whether Revit
 * loaded the plugin through this wrapper or directly.
 */
using System;
using System.Linq;
using Autodesk.Revit.UI;

namespace ElraLor.LiveSync.Revit;

public class LorderoApplicationWrapper : IExternalApplication
{
  public IExternalApplication Redirection { get; }

  public LorderoApplicationWrapper()
  {
    var executingAssembly = typeof(LorderoApplicationWrapper).Assembly;

    var loadContext = new PluginLoadContext(executingAssembly.Location);
    var assembly = loadContext.LoadFromAssemblyName(executingAssembly.GetName());

    // Created by name because the LorderoApplication type in the new context is not the one this
    // code references.
    Redirection = (IExternalApplication)assembly.CreateInstance(typeof(LorderoApplication).FullName!)!;
  }

  public static LorderoApplication FindApplication(ExternalApplicationArray applications)
  {
    var searchName = typeof(LorderoApplicationWrapper).FullName;
    // Matches by full name because type identity differs across load contexts; more than one match
    // throws.
    var otherApplication = applications.Cast<IExternalApplication>().SingleOrDefault(x => x.GetType().FullName == searchName);

    // dynamic reads Redirection without a compile-time cast to the wrapper's type. Without a
    // wrapper, Single throws unless exactly one LorderoApplication is present.
    return otherApplication != null
      ? (LorderoApplication)((dynamic)otherApplication).Redirection
      : applications.OfType<LorderoApplication>().Single();
  }

  public Result OnStartup(UIControlledApplication application)
  {
    return Redirection.OnStartup(application);
  }

  public Result OnShutdown(UIControlledApplication application)
  {
    return Redirection.OnShutdown(application);
  }

  class PluginLoadContext : System.Runtime.Loader.AssemblyLoadContext
  {
    System.Runtime.Loader.AssemblyDependencyResolver _resolver;

    public PluginLoadContext(string pluginPath)
    {
      _resolver = new System.Runtime.Loader.AssemblyDependencyResolver(pluginPath);
    }

    protected override System.Reflection.Assembly? Load(System.Reflection.AssemblyName assemblyName)
    {
      // Returning null hands resolution to the default context, which then loads shared
      // assemblies.
      string? assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
      if (assemblyPath != null)
      {
        return LoadFromAssemblyPath(assemblyPath);
      }

      return null;
    }

    protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
    {
      string? libraryPath = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
      if (libraryPath != null)
      {
        return LoadUnmanagedDllFromPath(libraryPath);
      }

      // Zero falls back to the runtime's default native library search.
      return IntPtr.Zero;
    }
  }
}
