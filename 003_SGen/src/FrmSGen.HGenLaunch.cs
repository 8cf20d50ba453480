/*
 * Hands the group picked in the group list from the S-Gen model to a new H-Gen window, and handles
 * a few form controls. The launch handler copies the PDF references and spec tables, then gathers
 * the group's segments and elements. It clones those rows along with the bends, SIFs, rigids and
 * coordinates on the group's nodes, plus all reducers and expansion joints. Node numbers in the
 * clones are rewritten through REF_NODEMAPP_TBLs (NODE_OLD to NODE_NEW), and H-Gen's 2D elements
 * are built before the window opens modally. The other handlers store the chosen output version
 * and swap the north-direction choices when the vertical axis changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using RalleTro;
using RalleTro.Tools;
using Dsafa.WpfColorPicker;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System.Windows.Forms;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Colors = System.Drawing.Color;
using ContextMenu = System.Windows.Controls.ContextMenu;
using FontFamily = System.Windows.Media.FontFamily;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using Orientation = System.Windows.Controls.Orientation;
using RichTextBox = System.Windows.Controls.RichTextBox;
using TextBox = System.Windows.Controls.TextBox;
using ToolTip = System.Windows.Controls.ToolTip;
using System.Windows.Markup;
using System.Windows.Interop;
using Microsoft.CSharp;
using ADODB;
using System.Security.Cryptography;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Diagnostics.PerformanceData;
using FontStyle = System.Drawing.FontStyle;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Panel = System.Windows.Controls.Panel;
using MessageBox = System.Windows.MessageBox;
using System.Drawing.Drawing2D;
using Microsoft.WindowsAPICodePack.Dialogs;
using Shapes = System.Windows.Shapes;
using RalleTro.Extensions;
#region SGen 3D

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSGen.xaml
    /// </summary>
    public partial class FrmSGen : Window
    {
        /// <summary>
        /// Fills a new H-Gen window from the current S-Gen model and shows it, returning only after
        /// H-Gen closes.
        /// </summary>
        private void menuLaunchHSGen_Click(object sender, RoutedEventArgs e)
        {
            FrmHGen frmHGen = new FrmHGen();            
            // Only file rows with a PDF attached are passed on; Last() is the PDF just added, so
            // each one gets its own row's FILE_ID.
            var REF_FILES_TBL = sGen_3D.REF_FILES_TBLs.Where(m => m.sPDF != null).ToList();
            foreach (var item in REF_FILES_TBL)
            {
                frmHGen.sPDFs.Add((SPDF)item.sPDF);
                frmHGen.sPDFs.Last().FILE_ID = item.FILE_ID;                                
            }

            // The spec tables are assigned as they are, not cloned like the rows copied below.
            frmHGen.S_LINE_SPEC_TBLs = sGen_3D.S_LINE_SPEC_TBLs;
            frmHGen.S_PIPE_SPEC_TBLs = sGen_3D.S_PIPE_SPEC_TBLs;           

            // IDF sources use the IDF area and pipe-spec settings; every other source type uses
            // the PCF ones.
            if (sGen_3D.SourceFileType == FileTypes.IDF)
            {
                frmHGen.IsAreaKey = sGen_3D.config_SGen.CHK_IDF_AREA.ToBool();
                frmHGen.IsPipeSpecKey = sGen_3D.config_SGen.CHK_IDF_PIPESPEC.ToBool();
            }
            else
            {
                frmHGen.IsAreaKey = sGen_3D.config_SGen.CHK_PCF_AREA.ToBool();
                frmHGen.IsPipeSpecKey = sGen_3D.config_SGen.CHK_PCF_PIPESPEC.ToBool();
            }

            // The module handed over is the group picked in the group list (a connected piece, its
            // segments' SEGM_PART): its elements and its first segment.
            var module = lstGRP.SelectedItem as SegGroup;
            var moduleSegms = module == null ? new List<REF_SEGM_TBL>() : sGen_3D.REF_SEGM_TBLs.Where(m => m.SEGM_PART == module.GROUP).ToList();
            // Both a missing selection and a group with no segments end here, before anything is
            // copied or shown.
            if (moduleSegms.Count == 0)
            {
                MessageBox.Show("Select the group to hand over to H-Gen.", "H-Gen");
                return;
            }
            // An element belongs to the module when its EL_REF_SEGNO equals the SEGM_ID of any
            // module segment.
            var moduleEls = sGen_3D.CII_EL_TBLs.Where(m => moduleSegms.Any(g => g.SEGM_ID == m.EL_REF_SEGNO)).ToList();
            // The old node numbers are collected before renumbering because the source tables are
            // filtered by them; elements 10→20 and 20→30 give {10, 20, 30}.
            List<int> nODES_OLD = moduleEls.Select(m => m.EL_FROM).ToList();
            nODES_OLD.AddRange(moduleEls.Select(m => m.EL_TO).ToList());
            nODES_OLD = nODES_OLD.Distinct().ToList();

            var hGen3D = frmHGen.hGen3D;
            // The segment is cloned before it is renumbered so the source model's segment keeps
            // its original nodes.
            hGen3D.REF_SEGM_TBL = moduleSegms.First().Clone();
            // Only the module's first segment is handed over, renumbered through the node map.
            hGen3D.REF_SEGM_TBL.UpdateperNewNodes(sGen_3D.REF_NODEMAPP_TBLs);

            foreach (var item in moduleEls)
            {
                hGen3D.CII_EL_TBLs.Add(item.Clone());
            }

            // Because both joins are inner joins, an element is renumbered only when its EL_FROM
            // and its EL_TO both have a map entry; otherwise it keeps its old nodes. ToList runs
            // the joins against the old numbers before any number is overwritten. If one NODE_OLD
            // appears twice in the map, the last match wins.
            foreach (var item in hGen3D.CII_EL_TBLs
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.EL_FROM, n => n.NODE_OLD, (m, n) => new { eL_TBL = m, NODE_FROM = n.NODE_NEW})                
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.eL_TBL.EL_TO, n => n.NODE_OLD, (m, n) => new { m.eL_TBL, m.NODE_FROM, NODE_TO = n.NODE_NEW})                
                .ToList())
            {
                item.eL_TBL.EL_FROM = item.NODE_FROM;
                item.eL_TBL.EL_TO = item.NODE_TO;
            }

            List<int> nODEs = hGen3D.CII_EL_TBLs.Select(m => m.EL_FROM).ToList();
            nODEs.AddRange(hGen3D.CII_EL_TBLs.Select(m => m.EL_TO).ToList());
            nODEs = nODEs.Distinct().ToList();

            // The source bends still carry old numbers, so they are matched against nODES_OLD and
            // renumbered only after cloning.
            foreach (var item in sGen_3D.CII_BEND_TBLs.Where(m => nODES_OLD.Contains(m.BEND_REF_NODE)))
            {
                hGen3D.CII_BEND_TBLs.Add(item.Clone());
            }

            foreach (var item in hGen3D.CII_BEND_TBLs
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.BEND_REF_NODE, n => n.NODE_OLD, (m, n) => new { bEND_TBL = m, BEND_REF_NODE = n.NODE_NEW })
                .ToList())
            {
                item.bEND_TBL.BEND_REF_NODE = item.BEND_REF_NODE;
                // The two bend nodes are set from the new reference node: a reference node of 30
                // gives BEND_NODE1 29 and BEND_NODE2 28.
                item.bEND_TBL.BEND_NODE1 = item.BEND_REF_NODE - 1;
                item.bEND_TBL.BEND_NODE2 = item.BEND_REF_NODE - 2;
            }

            // SIFs are copied and renumbered the same way as bends, but only their reference node
            // changes.
            foreach (var item in sGen_3D.CII_SIFS_TBLs.Where(m => nODES_OLD.Contains(m.SIFS_REF_NODE)))
            {
                hGen3D.CII_SIFS_TBLs.Add(item.Clone());
            }

            foreach (var item in hGen3D.CII_SIFS_TBLs
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.SIFS_REF_NODE, n => n.NODE_OLD, (m, n) => new { sIFS_TBL = m, SIFS_REF_NODE = n.NODE_NEW })
                .ToList())
            {
                item.sIFS_TBL.SIFS_REF_NODE = item.SIFS_REF_NODE;
            }

            foreach (var item in sGen_3D.CII_RIGID_TBLs.Where(m => nODES_OLD.Contains(m.RIGI_REF_NODE)))
            {
                hGen3D.CII_RIGID_TBLs.Add(item.Clone());
                // The weight is set to 1 on the clone only; the source rigid keeps its value.
                hGen3D.CII_RIGID_TBLs.Last().RIGI_WGT = 1d;
            }

            foreach (var item in hGen3D.CII_RIGID_TBLs
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.RIGI_REF_NODE, n => n.NODE_OLD, (m, n) => new { rIGID_TBL = m, RIGI_REF_NODE = n.NODE_NEW })
                .ToList())
            {
                item.rIGID_TBL.RIGI_REF_NODE = item.RIGI_REF_NODE;
            }

            // Reducers and expansion joints are keyed by the elements' aux numbers, not by nodes,
            // so they are copied without renumbering.
            foreach (var item in sGen_3D.CII_REDU_TBLs)
            {
                hGen3D.CII_REDU_TBLs.Add(item.Clone());
            }

            foreach (var item in sGen_3D.CII_EXPJT_TBLs)
            {
                hGen3D.CII_EXPJT_TBLs.Add(item.Clone());
            }

            // Coordinates are kept only for the module's old nodes, then moved to the new numbers.
            foreach (var item in sGen_3D.CII_COOR_TBLs.Where(m => nODES_OLD.Contains(m.COOR_NODE)))
            {
                hGen3D.CII_COOR_TBLs.Add(item.Clone());
            }

            foreach (var item in hGen3D.CII_COOR_TBLs
                .Join(sGen_3D.REF_NODEMAPP_TBLs, m => m.COOR_NODE, n => n.NODE_OLD, (m, n) => new { cOOR_TBL = m, COOR_NODE = n.NODE_NEW })
                .ToList())
            {
                item.cOOR_TBL.COOR_NODE = item.COOR_NODE;
            }

            // Runs after every table has been renumbered, so the 2D elements are built on the new
            // node numbers.
            hGen3D.Create2DELs();

            frmHGen.ShowDialog();
        }        

        private void mnuLaunchsSSol_Click(object sender, RoutedEventArgs e)
        {

        }

        private void cmbC2Version_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also fires when the selection is cleared, and SelectedValue would
            // then be null.
            if (cmbC2Version.SelectedItem == null)
                return;
            Config_SGen.OUTPUTFILE = cmbC2Version.SelectedValue.ToString();
        }

        private void chkZAxisVertical_Click(object sender, RoutedEventArgs e)
        {
            // Items can be ComboBoxItems or the plain strings added below, so the first entry is
            // read either way.
            string firstItem = (this.cmbNorth.Items[0] as ComboBoxItem)?.Content?.ToString() ?? cmbNorth.Items[0]?.ToString();
            // The list is rebuilt only when it holds the other axis set, so a repeated click
            // leaves the user's choice alone. With Z vertical the choices are +Y and +X; otherwise
            // they are -X and -Z, and the first entry is selected.
            if (this.chkZAxisVertical.IsChecked == true && firstItem == "-X")
            {
                cmbNorth.Items.Clear();
                this.cmbNorth.Items.Add("+Y");
                this.cmbNorth.Items.Add("+X");
                this.cmbNorth.SelectedIndex = 0;
            }
            else if (this.chkZAxisVertical.IsChecked == false && firstItem == "+Y")
            {
                cmbNorth.Items.Clear();
                this.cmbNorth.Items.Add("-X");
                this.cmbNorth.Items.Add("-Z");
                this.cmbNorth.SelectedIndex = 0;
            }
        }


        private void tcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
#endregion
