// Runs the add-in's Windows Forms dialogs under Mono, as the settings and export commands show
// them: a timer waits for the dialog, toggles one option's check box and presses OK or Cancel as a
// user would; the options must come back, and be saved, as chosen, in Mono's registry (see README).
// Exits with the number of failed checks.
using System.Windows.Forms;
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
            Check("settings saved with OK", Answer(nameof(OptionsLive.CameraSyncOnStart), ok: true, () => new DialogOptionsLive(registry).InitializeAndShow())
                && Load<OptionsLive>(registry).CameraSyncOnStart != cameraSync);
            Check("settings kept on Cancel", !Answer(nameof(OptionsLive.CameraSyncOnStart), ok: false, () => new DialogOptionsLive(registry).InitializeAndShow())
                && Load<OptionsLive>(registry).CameraSyncOnStart != cameraSync);

            var embed = Load<OptionsExporter>(registry).EmbedTextures;
            var exporting = Answer(nameof(OptionsExporter.EmbedTextures), ok: true, () => new DialogExporterEx(registry).InitializeAndShow("Tower.dae", folder));
            Check("export options returned", exporting?.FilePath == Path.Combine(folder, "Tower.dae") && exporting.EmbedTextures != embed);
            Check("export options saved", Load<OptionsExporter>(registry).EmbedTextures != embed);
            Check("export cancelled", Answer(nameof(OptionsExporter.CollectTextures), ok: false, () => new DialogExporter(registry).InitializeAndShow("Tower.dae", folder)) == null);

            return failures;
        }

        private static T Load<T>(IRegistryProvider registry) where T : OptionsBase, new()
        {
            var options = new T();
            options.LoadFromRegistry(registry);
            return options;
        }

        /// <summary>Shows the dialog; once it is up, toggles the named check box and presses OK or Cancel.</summary>
        private static T Answer<T>(string checkBox, bool ok, Func<T> show)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (_, _) =>
            {
                timer.Stop();
                var form = Application.OpenForms.Cast<Form>().Last();
                var box = Controls(form).OfType<CheckBox>().Single(b => b.Text == checkBox);
                box.Checked = !box.Checked;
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
}
