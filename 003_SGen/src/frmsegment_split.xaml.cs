/*
 * A WPF dialog that lets the user pick a tee node on one segment and split that segment there. On
 * activation it selects only the target segment, then builds one TEE_3D per tee node from the pipe
 * elements that meet at it, and adds each tee's meshes to the plot window's viewport. Picking a
 * tee in the list marks it selected. Split passes the chosen node and options to Segment.Split,
 * and closing removes the meshes again. frmSGenPLOT must be assigned before the window is first
 * activated.
 */
using RalleTro.Tools;
using HelixToolkit.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;

namespace S_Gen
{
    /// <summary>
    /// Interaction logic for FrmSegment_Split.xaml
    /// </summary>
    public partial class FrmSegment_Split : Window
    {
        private int nODE;

        /// <summary>
        /// Plot window whose viewport receives the tee meshes and whose ZoomSEGMs is used by the
        /// zoom controls.
        /// </summary>
        public FrmSGenPlot frmSGenPLOT;

        public int SEGM_ID;
        public int NODE
        {
            get
            {
                return nODE;
            }
        }

        /// <summary>
        /// Static, so the last chosen options carry over to the next dialog instance:
        /// cmdSplit_Click writes them and Window_Activated reads them back.
        /// </summary>
        public static bool IschkSmartReverse { get; set; } = true;

        public static bool IsOptInLet { get; set; } = true;

        private SGen sGen;

        /// <summary>
        /// The setter updates the checkbox, but every activation overwrites the checkbox from
        /// IschkSmartReverse.
        /// </summary>
        public bool IsSmartReverse
        {
            get { return isSmartReverse; }
            set { isSmartReverse = value;
                this.chkSmartReverse.IsChecked =  isSmartReverse;
            }
        }

        private bool isSmartReverse = true;

        /// <summary>
        /// Built on the first activation only and cleared in Window_Closing.
        /// </summary>
        List<TEE_3D> tEE_3Ds = new List<TEE_3D>();
        /// <summary>
        /// True only after a split has been requested, so the caller can tell Split apart from
        /// Cancel or closing the window.
        /// </summary>
        public bool IsYes = false;

        public FrmSegment_Split(SGen _sgen, int sEGM_ID)
        {
            InitializeComponent();
            sGen = _sgen;
            SEGM_ID = sEGM_ID;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            var i = 0;
            // Deselects every other segment so only the one being split stays highlighted; this
            // repeats on each activation.
            foreach (var IT in sGen.Segments.Where(r => r.IsSelected == true && r.SEGM_ID != SEGM_ID).ToList())
            {
                IT.IsSelected = false;
            }

            // First throws if no segment has this SEGM_ID.
            var segm = sGen.Segments.Where(r => r.SEGM_ID == SEGM_ID).First();
            if (!segm.IsSelected)
                segm.IsSelected = true;
            // The tees are built once; later activations keep the existing list and meshes.
            if (tEE_3Ds.Count > 0)
                return;
            var nodes = segm.ReturnTEENodes();
            // Puts the tees in the order their nodes appear along the segment, which is the order
            // the list shows.
            nodes = nodes.OrderBy(r => segm.SEGM_NODES.IndexOf(r)).ToList();



            foreach (var tee in nodes)
            {
                TEE_3D new_tee_3d = new TEE_3D(tee);

                // Collects this segment's valid elements that touch the tee, largest OD first. For
                // elements ending at the tee, the ends are swapped, so X1..Z1 is always the tee
                // end and the direction always points away from the tee.
                var ELs = sGen.EL_3Ds.Where(r => r.IsValid == true && r.SEGM_ID == segm.SEGM_ID && r.EL_FROM == tee).Select(
                     r => new { EL_ID = r.EL_ID, NODE_NEW = r.EL_FROM_NEW, OD = r.EL_TBL.EL_OD, SENSE = 0, X1 = r.PT_FROM.X, Y1 = r.PT_FROM.Y, Z1 = r.PT_FROM.Z, X2 = r.PT_TO.X, Y2 = r.PT_TO.Y, Z2 = r.PT_TO.Z }).ToList().Union(
                 sGen.EL_3Ds.Where(r => r.IsValid == true && r.SEGM_ID == segm.SEGM_ID && r.EL_TO == tee).Select(
                     r => new { EL_ID = r.EL_ID, NODE_NEW = r.EL_FROM_NEW, OD = r.EL_TBL.EL_OD, SENSE = 1, X1 = r.PT_TO.X, Y1 = r.PT_TO.Y, Z1 = r.PT_TO.Z, X2 = r.PT_FROM.X, Y2 = r.PT_FROM.Y, Z2 = r.PT_FROM.Z }).ToList()).OrderByDescending(r => r.OD);


                Vector3D v1 = new Vector3D();
                Vector3D v2 = new Vector3D();
                Vector3D v3 = new Vector3D();

                double d1 = 0;
                double d2 = 0;
                double d3 = 0;
                i = 0;
                // Only the two largest elements are used. The first gives the tee point, d1 and
                // v1; the second gives d2, v2 and NODE_NEW. With a single element, v2 stays a zero
                // vector.
                foreach (var it in ELs)
                {
                    i++;
                    if (i == 1)
                    {
                        d1 = it.OD* EL_PRITERO.GPS;
                        new_tee_3d.TEE_PT.X = it.X1;
                        new_tee_3d.TEE_PT.Y = it.Y1;
                        new_tee_3d.TEE_PT.Z = it.Z1;

                        v1 = new Vector3D(it.X2 - it.X1, it.Y2 - it.Y1, it.Z2 - it.Z1);
                        v1.Normalize();
                    }
                    else if (i == 2)
                    {
                        d2 = it.OD * EL_PRITERO.GPS;
                        v2 = new Vector3D(it.X2 - it.X1, it.Y2 - it.Y1, it.Z2 - it.Z1);
                        v2.Normalize();
                        new_tee_3d.NODE_NEW = it.NODE_NEW;
                        break;
                    }
                }


                // The largest-OD valid element of any other segment at this node becomes the third
                // leg; First throws if there is none.
                var ELS_BEHIND = sGen.EL_3Ds.Where(r => r.IsValid == true && r.SEGM_ID != segm.SEGM_ID && r.EL_FROM == tee).Select(
                    r => new { EL_ID = r.EL_ID, OD = r.EL_TBL.EL_OD, SENSE = 0, X1 = r.PT_FROM.X, Y1 = r.PT_FROM.Y, Z1 = r.PT_FROM.Z, X2 = r.PT_TO.X, Y2 = r.PT_TO.Y, Z2 = r.PT_TO.Z }).ToList().Union(
                sGen.EL_3Ds.Where(r => r.IsValid == true && r.SEGM_ID != segm.SEGM_ID && r.EL_TO == tee).Select(
                    r => new { EL_ID = r.EL_ID, OD = r.EL_TBL.EL_OD, SENSE = 1, X1 = r.PT_TO.X, Y1 = r.PT_TO.Y, Z1 = r.PT_TO.Z, X2 = r.PT_FROM.X, Y2 = r.PT_FROM.Y, Z2 = r.PT_FROM.Z }).ToList()).OrderByDescending(r => r.OD).First();
                d3 = ELS_BEHIND.OD * EL_PRITERO.GPS;
                v3 = new Vector3D(ELS_BEHIND.X2 - ELS_BEHIND.X1, ELS_BEHIND.Y2 - ELS_BEHIND.Y1, ELS_BEHIND.Z2 - ELS_BEHIND.Z1);
                v3.Normalize();

                // Two legs whose directions have |dot| > 0.9 (within about 26° of the same or
                // opposite line) form the header, and the remaining leg is the branch. Example:
                // v1=(1,0,0), v2=(-1,0,0), v3=(0,1,0) gives dot(v1,v2)=-1, so HVT=v1, HOD=d1,
                // BVT=v3, BOD=d3. If no pair passes, none of the four fields are set here.
                if ((Math.Abs(Vector3D.DotProduct(v1, v2)) > 0.9))
                {
                    new_tee_3d.HVT = v1;
                    new_tee_3d.BVT = v3;
                    new_tee_3d.HOD = d1; ;
                    new_tee_3d.BOD = d3;
                }
                else if ((Math.Abs(Vector3D.DotProduct(v2, v3)) > 0.9))
                {
                    new_tee_3d.HVT = v2;
                    new_tee_3d.BVT = v1;
                    new_tee_3d.HOD = d2;
                    new_tee_3d.BOD = d1;
                }

                else if ((Math.Abs(Vector3D.DotProduct(v3, v1)) > 0.9))
                {
                    new_tee_3d.HVT = v3;
                    new_tee_3d.BVT = v2;
                    new_tee_3d.HOD = d3;
                    new_tee_3d.BOD = d2;
                }
                // The meshes have to exist before they can be added to the viewport;
                // Window_Closing removes the same objects.
                new_tee_3d.V3Ds_Create();

                foreach (MeshElement3D t in new_tee_3d.V3Ds)
                {
                    frmSGenPLOT.MainViewPort.Children.Add(t);
                }

                new_tee_3d.IsSelected = false;
                tEE_3Ds.Add(new_tee_3d);
            }
            lstPoints.ItemsSource = tEE_3Ds;

            // Preselects the tee with the largest branch diameter. An empty list leaves nothing
            // selected.
            var obj = tEE_3Ds.OrderByDescending(r => r.BOD).FirstOrDefault();
            if (obj != null)
            {
                this.lstPoints.SelectedItem = obj;
            }

            // Restores the options last used for a split.
            optInlet.IsChecked = IsOptInLet;
            optOutlet.IsChecked = !IsOptInLet;
            chkSmartReverse.IsChecked = IschkSmartReverse;
            
        }

        private void chkSmartReverse_Click(object sender, RoutedEventArgs e)
        {

        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmdZoom_Click(object sender, RoutedEventArgs e)
        {
            var l = new List<int>() { SEGM_ID };
            frmSGenPLOT.ZoomSEGMs(l);

            // The value is reset before the scrollbar is enabled, so later slider moves scale
            // relative to this zoom.
            scrbarZoom.Value = 1;
            scrbarZoom.IsEnabled = true;
            scrbarZoom.Background = System.Windows.Media.Brushes.SkyBlue;
        }

        /// <summary>
        /// Takes the tee meshes back out of the shared viewport so they do not outlive the dialog.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            foreach (TEE_3D TEE in tEE_3Ds)
            {
                foreach (MeshElement3D ME in TEE.V3Ds)
                {
                    frmSGenPLOT.MainViewPort.Children.Remove(ME);
                }
            }
            tEE_3Ds.Clear();
        }

        private void lstPoints_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Clears the first tee still marked selected, then marks every item now selected in
            // the list.
            var obj = tEE_3Ds.Where(r => r.IsSelected == true).FirstOrDefault();
            if (obj != null)
                obj.IsSelected = false;

            foreach (var OBJ in lstPoints.SelectedItems)
            {
                ((OBJ as TEE_3D).IsSelected) = true;
            }
        }

        private void scrbarZoom_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            if (scrbarZoom.IsEnabled)
            {
                var l = new List<int>() { SEGM_ID };
                // Zoom factor is (10 + value) / 10: value 0 gives 1.0, value 1 gives 1.1 and value
                // 5 gives 1.5.
                frmSGenPLOT.ZoomSEGMs(l, ((double)(10 + scrbarZoom.Value) / 10));
            }
        }

        private void cmdSplit_Click(object sender, RoutedEventArgs e)
        {
            var selectedTee = lstPoints.SelectedItem as TEE_3D;
            // With no tee chosen the dialog stays open and IsYes remains false.
            if (selectedTee == null)
                return;
            IsYes = true;
            // The options are saved to the statics before the split so the next dialog starts with
            // them.
            IschkSmartReverse = Convert.ToBoolean(this.chkSmartReverse.IsChecked);
            IsOptInLet = Convert.ToBoolean(this.optInlet.IsChecked);
            Segment segm = sGen.Segments.Where(r => r.SEGM_ID == SEGM_ID).First();
            segm.Split(selectedTee.NODE, (bool)chkSmartReverse.IsChecked, (bool)optInlet.IsChecked);
            Close();
        }
    }

    /// <summary>
    /// A segment id with two string sort keys, each defaulting to "0".
    /// </summary>
    public class SEGM_FOR_SORT
    {
        public int SEGM_ID = 0;
        public string SORT1 = "0";
        public string SORT2 = "0";
    }


}
