/*
 * Builds a small about window in code each time it is shown: a title line with the product and
 * build version, the support address as a clickable link, and an OK button. The two dialogs differ
 * only by the product name passed to the base.
 */
using System.Windows.Forms;
using ElraLor.Abstractions.Processes;

namespace ElraLor.LiveSync.Revit.Dialogs;

/// <summary>The product and its version, with a link to support.</summary>
public abstract class AboutDialog(string product, LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
{
    public void ShowDialog()
    {
        using var form = new Form { Text = "About " + product, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen };
        var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(8) };
        var link = new LinkLabel { Text = endPoints.UrlPluginSupport, AutoSize = true };
        // The link is opened through the process provider, not by the label itself.
        link.LinkClicked += (_, _) => processProvider.OpenUrl(endPoints.UrlPluginSupport);
        var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
        panel.Controls.AddRange([new Label { Text = $"{product} for Autodesk® Revit® v{version.AssemblyBuildVersion}", AutoSize = true }, link, ok]);
        form.Controls.Add(panel);
        form.AcceptButton = ok;
        // Modal; the using disposes the form when it closes.
        form.ShowDialog();
    }
}

public class DialogAbout(LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
    : AboutDialog("Lordero LiveSync", version, endPoints, processProvider);

public class DialogAboutLorderoView(LorderoVersionInformation version, EndPoints endPoints, IProcessProvider processProvider)
    : AboutDialog("Lordero View", version, endPoints, processProvider);
