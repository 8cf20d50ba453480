/*
 * Predicates and distance helpers that match records against the module currently held in
 * moduleDefineTable and the group chosen in cmbPlotGroup. Each reads that state on every call, so
 * results follow the current selection.
 */
using RalleTro;
using RalleTro.OpenSTAAD;
using RalleTro.Steel;
using DocumentFormat.OpenXml.VariantTypes;
using DocumentFormat.OpenXml.Wordprocessing;
using HelixToolkit.Wpf;
using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;
using static System.Collections.Specialized.BitVector32;
using BrushConverter = System.Windows.Media.BrushConverter;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using DataGrid = System.Windows.Controls.DataGrid;
using Grid = System.Windows.Controls.Grid;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using Point = System.Windows.Point;
using ProgressBar = System.Windows.Controls.ProgressBar;
using RadioButton = System.Windows.Controls.RadioButton;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;
using Slider = System.Windows.Controls.Slider;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Steel matches by exact, case-sensitive equality of its Module with the module name.
        /// </summary>
        private bool IsSteelOfModule(StrSteel r) => (r.Module == moduleDefineTable.Name);

        /// <summary>
        /// A STAAD model's name is FileName2 plus " (STAAD)", compared ignoring case, so "Deck"
        /// matches "DECK (STAAD)".
        /// </summary>
        private bool IsSTAADModelOfModule(STAADModel r) => ((r.FileName2 + " (STAAD)").Equals(moduleDefineTable.Name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The "as string" cast gives null when the selected item is not a string.
        /// </summary>
        private bool IsLatestOfSelectedGroup(SPDF r) => (r.IsLatest == true) && (r.StressFileID == cmbPlotGroup.SelectedItem as string);

        /// <summary>
        /// Same test as IsSteelOfModule.
        /// </summary>
        private bool IsSteelOfCurrentModule(StrSteel r) => (r.Module == moduleDefineTable.Name);

        /// <summary>
        /// The module box's CoordPointA is its start and CoordPointB its end, and likewise for the
        /// section, giving four pairings.
        /// </summary>
        private double DistanceEndToEnd(VSection r) => moduleDefineTable.VBox.CoordPointB.DistanceTo(r.CoordPointB);

        private double DistanceEndToStart(VSection r) => moduleDefineTable.VBox.CoordPointB.DistanceTo(r.CoordPointA);

        private double DistanceStartToStart(VSection r) => moduleDefineTable.VBox.CoordPointA.DistanceTo(r.CoordPointA);

        private double DistanceStartToEnd(VSection r) => moduleDefineTable.VBox.CoordPointA.DistanceTo(r.CoordPointB);
    }
}
