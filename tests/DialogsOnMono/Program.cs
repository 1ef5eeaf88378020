// Runs the add-in's Windows Forms dialogs under Mono, as the settings, export and about commands
// show them: a timer waits for the dialog, toggles one option's check box (or follows the support
// link) and presses OK or Cancel as a user would; the options must come back, and be saved, as
// chosen, in Mono's registry (see README). Exits with the number of failed checks.
using System.Reflection;
using System.Windows.Forms;
using ElraLor.Abstractions.Processes;
using ElraLor.Abstractions.Registry;
using ElraLor.LiveSync.Revit;
using ElraLor.LiveSync.Revit.Dialogs;

// OptionsLive names the host's UI namespace and uses none of it.
namespace Autodesk.Revit.UI { }

namespace ElraLor.Tests
{
    public static class Program
    {
        private static int failures;

        [STAThread]
        public static int Main()
        {
            var folder = Path.GetTempPath();
            var registry = new NativeRegistryProvider();

            var cameraSync = Load<OptionsLive>(registry).CameraSyncOnStart;
            Check("settings saved with OK", Answer(Toggle(nameof(OptionsLive.CameraSyncOnStart)), ok: true, () => new DialogOptionsLive(registry).InitializeAndShow())
                && Load<OptionsLive>(registry).CameraSyncOnStart != cameraSync);
            Check("settings kept on Cancel", !Answer(Toggle(nameof(OptionsLive.CameraSyncOnStart)), ok: false, () => new DialogOptionsLive(registry).InitializeAndShow())
                && Load<OptionsLive>(registry).CameraSyncOnStart != cameraSync);

            var embed = Load<OptionsExporter>(registry).EmbedTextures;
            var exporting = Answer(Toggle(nameof(OptionsExporter.EmbedTextures)), ok: true, () => new DialogExporterEx(registry).InitializeAndShow("Tower.dae", folder));
            Check("export options returned", exporting?.FilePath == Path.Combine(folder, "Tower.dae") && exporting.EmbedTextures != embed);
            Check("export options saved", Load<OptionsExporter>(registry).EmbedTextures != embed);
            Check("export cancelled", Answer(Toggle(nameof(OptionsExporter.CollectTextures)), ok: false, () => new DialogExporter(registry).InitializeAndShow("Tower.dae", folder)) == null);

            var version = new LorderoVersionInformation();
            var endPoints = EndPoints.Create(RevitVersionInformation.Create(new Autodesk.Revit.ApplicationServices.ControlledApplication()), version);
            var processes = new OpenedUrls();
            string shown = "";
            Answer(form =>
            {
                shown = Controls(form).OfType<Label>().First().Text;
                var link = Controls(form).OfType<LinkLabel>().Single();
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(link, [new LinkLabelLinkClickedEventArgs(link.Links[0])]);
            }, ok: true, () => { new DialogAbout(version, endPoints, processes).ShowDialog(); return 0; });
            Check("about shows the version and opens the support page", shown.EndsWith(" v2026.1.0.1") && processes.Urls.SequenceEqual([endPoints.UrlPluginSupport]));
            return failures;
        }

        private static T Load<T>(IRegistryProvider registry) where T : OptionsBase, new()
        {
            var options = new T();
            options.LoadFromRegistry(registry);
            return options;
        }

        private static Action<Form> Toggle(string checkBox) => form =>
        {
            var box = Controls(form).OfType<CheckBox>().Single(b => b.Text == checkBox);
            box.Checked = !box.Checked;
        };

        /// <summary>Shows the dialog; once it is up, acts on it and presses OK or Cancel.</summary>
        private static T Answer<T>(Action<Form> act, bool ok, Func<T> show)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                var form = Application.OpenForms.Cast<Form>().Last();
                act(form);
                ((Button)(ok ? form.AcceptButton : form.CancelButton)).PerformClick();
            };
            timer.Start();
            return show();
        }

        private static IEnumerable<Control> Controls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => Controls(c).Prepend(c));

        private static void Check(string what, bool passed)
        {
            Console.WriteLine((passed ? "passed: " : "FAILED: ") + what);
            failures += passed ? 0 : 1;
        }
    }

    internal sealed class OpenedUrls : IProcessProvider
    {
        public readonly List<string> Urls = new();
        public void OpenUrl(string url) => Urls.Add(url);
        public IProcess? Start(string fileName) => null;
        public IProcess? Start(string fileName, string arguments) => null;
    }
}
