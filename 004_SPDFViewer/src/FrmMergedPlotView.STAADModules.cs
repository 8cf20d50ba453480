using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using RalleTro;
using MessageBox = System.Windows.MessageBox;
using RalleTro.Extensions;
using RalleTro.Tools;
using RalleTro.Steel;
using System.IO;
using static RalleTro.Tools.MyFunctions;
using static RalleTro.Tools.EL_PRITERO;
using Tools = RalleTro.Tools;
using Steel = RalleTro.Steel;
using OpenSTAAD = RalleTro.OpenSTAAD;

namespace SPDFViewer
{
    /// <summary>
    /// Interaction logic for FrmMergedPlotView.xaml
    /// </summary>
    public partial class FrmMergedPlotView : Window
    {
        /// <summary>
        /// Menu handler for importing a .std file as a module; on any failure it returns before
        /// touching the module lists.
        /// </summary>
        private async void mnuAddModulebySTAAD_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "STAAD input (*.std)|*.std|All files (*.*)|*.*";
            if (dlg.ShowDialog() != true)
                return;
            // A length unit still undecided defaults to mm, so the unit comparison below always
            // has a value to compare against.
            if (EL_PRITERO.UNIT_L == Unit_Ls.TBD)
                EL_PRITERO.UNIT_L = Unit_Ls.mm;
            bool isFromSTAAD = true;
            STAAD = new OpenSTAAD.STAADModel(isFromSTAAD);
            lblStatus.Text = "Reading STAAD...";
            var progress = new Progress<ProgressReportModel>();
            progress.ProgressChanged += ReportProgress;
            // Parsing runs off the UI thread; Progress<T> raises ReportProgress on the thread that
            // created it, so the progress bar can be updated directly.
            STAAD = await Task.Run(() => OpenSTAAD.STAADModel.Read(File.ReadAllText(dlg.FileName), NorthDir, progress));
            STAAD.FilePath = dlg.FileName;
            // The stored origin is written before RotatedAngle and IsTranslated are reset below;
            // reversing the order would save the reset values.
            if (STAAD.IsRotated || STAAD.IsTranslated)
                OpenSTAAD.STAADOrigins.SetOrigin(Path_STAADOrigins, STAAD);
            STAAD.RotatedAngle = 0;

            STAAD.IsTranslated = false;
            STAAD.RefNode_X = STAAD.RefNode.CoordPoint.X;
            STAAD.RefNode_Y = STAAD.RefNode.CoordPoint.Y;
            STAAD.RefNode_Z = STAAD.RefNode.CoordPoint.Z;
            // Unsubscribing keeps a later import from reporting through this handler twice.
            progress.ProgressChanged -= ReportProgress;

            pbProgress.Value = 0;
            lblStatus.Text = "Reading STAAD completed.";
            // A model with zero nodes is treated as a failed read.
            if (STAAD.Nodes.Count() == 0)
            {
                MessageBox.Show("Sorry, reading the file failed.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // With no drawings loaded the global unit follows the STAAD family (ft or inch gives
            // inch, m or mm gives mm); with drawings loaded only ft against mm/m and m against
            // inch are rejected, and other mismatches pass.
            if (STAAD.Unit_L != EL_PRITERO.UNIT_L)
            {
                if (sPDFs.Count() == 0)
                {
                    if (STAAD.Unit_L == Unit_Ls.inch || STAAD.Unit_L == Unit_Ls.ft)
                        EL_PRITERO.UNIT_L = Unit_Ls.inch;
                    else
                        if (STAAD.Unit_L == Unit_Ls.m || STAAD.Unit_L == Unit_Ls.mm)
                        EL_PRITERO.UNIT_L = Unit_Ls.mm;
                }
                else
                {
                    if ((STAAD.Unit_L == Unit_Ls.ft && (EL_PRITERO.UNIT_L == Unit_Ls.mm || EL_PRITERO.UNIT_L == Unit_Ls.m)) ||
                        ((STAAD.Unit_L == Unit_Ls.m && EL_PRITERO.UNIT_L == Unit_Ls.inch)))
                    {
                        MessageBox.Show($"Sorry, STAAD unit system [{STAAD.Unit_L}] cannot be processed against Digital Stress ISOs unit system [{EL_PRITERO.UNIT_L}].",
                            "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }




            // Reimporting the same file replaces its module, steel rows and model, because old
            // entries are removed by module name and by FileName2 ignoring case.
            string moduleName = Path.GetFileNameWithoutExtension(STAAD.FilePath) + " (STAAD)";
            ModuleDefineTables.RemoveAll(r => r.Name == moduleName);
            strSteels.RemoveAll(r => r.Module == moduleName);
            STAADs.RemoveAll(r => r.FileName2.ToUpper() == STAAD.FileName2.ToUpper());

            ModuleDefineTable moduleDefineTable = ModuleDefineTable.CreatModulePerSTAADnUpdateBeamTypes(NorthDir, STAAD);
            moduleDefineTable.Name = moduleName;
            ModuleDefineTables.Add(moduleDefineTable);

            STAADs.Add(STAAD);


            // Each STAAD member becomes one StrSteel row carrying its end coordinates, section,
            // beta angle and ID; Name is the ID as text.
            foreach (SteelMember3D item in STAAD.Members)
            {
                strSteels.Add(new Steel.StrSteel());
                Steel.StrSteel sTAADSteel = strSteels.Last();
                sTAADSteel.Module = moduleName;
                sTAADSteel.North1 = item.North1;
                sTAADSteel.North2 = item.North2;
                sTAADSteel.East1 = item.East1;
                sTAADSteel.East2 = item.East2;
                sTAADSteel.Elev1 = item.Elev1;
                sTAADSteel.Elev2 = item.Elev2;
                sTAADSteel.Size = item.SecName;
                sTAADSteel.BetaDeg = item.BetaDeg;
                sTAADSteel.ID = item.ID;
                sTAADSteel.Name = item.ID.ToString();
            }

            frmSPDFViewer.ModuleDefineTables = frmSPDFViewer.ModuleDefineTables.OrderBy(r => r.Name).ToList();
            // The combo box shows modules sorted by name and selects the new one, which makes it
            // the current module.
            cmbPlotGroup.ItemsSource = ModuleDefineTables.OrderBy(r => r.Name);
            cmbPlotGroup.DisplayMemberPath = "Name";
            cmbPlotGroup.SelectedItem = moduleDefineTable;
            var ans = MessageBox.Show("Do you want to rotate or translate STAAD Model?", "Qestion", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (ans == MessageBoxResult.Yes)
            {
                // Passing a null sender makes the transform handler use the model's reference
                // node.
                mnuRotateAndTranslateSTAAD_Click(null, null);
            }
        }
        /// <summary>
        /// The rotate/translate item is enabled only when the current module came from STAAD and a
        /// model is loaded.
        /// </summary>
        private void mnuSTAADUpdate_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            if (moduleDefineTable != null && moduleDefineTable.ModuleOrgin == ModuleOrigins.PerSTAAD && STAAD != null)
            {
                mnuRotateAndTranslateSTAAD.IsEnabled = true;
            }
            else
            {
                mnuRotateAndTranslateSTAAD.IsEnabled = false;
            }
        }
        /// <summary>
        /// Shows the transform dialog for one node, applies the result to the model and rebuilds
        /// the module exactly as the import does.
        /// </summary>
        private void mnuRotateAndTranslateSTAAD_Click(object sender, RoutedEventArgs e)
        {
            Steel.SteelNode steelNode;

            bool bIsFromJoint = false;
            double target_ELDGStation_Elv = 0;
            // A null sender or the menu item itself selects RefNode; any other sender must be a
            // Button whose Tag holds the SteelNode.
            if (sender == null || (sender.GetType() == typeof(MenuItem) && ((MenuItem)sender).Name.Equals("mnuRotateAndTranslateSTAAD", StringComparison.OrdinalIgnoreCase)))
            {
                steelNode = STAAD.RefNode;
            }
            else
            {
                bIsFromJoint = true;
                steelNode = (sender as Button).Tag as Steel.SteelNode;
            }

            var pt0 = new Point3D(GPS * (steelNode.CoordPoint.X + CII_COOR_TBL.Shift_X),
                GPS * (steelNode.CoordPoint.Y + CII_COOR_TBL.Shift_Y),
                GPS * (steelNode.CoordPoint.Z + CII_COOR_TBL.Shift_Z));
            // In mm the marker is 100 high and its pulse tops out at 1500, in other units 4 and
            // 60, all scaled by GPS; ANIM_STEP is a third of ANIM_MAX, e.g. 500·GPS in mm.
            var dia = (UNIT_L == Unit_Ls.mm ? 100 : 4) * GPS;
            ANIM_MAX = (UNIT_L == Unit_Ls.mm ? 1500 : 60) * GPS;
            ANIM_STEP = ANIM_MAX / 3;
            StartCylinderAnimation(pt0, dia);

            // Dialog defaults come from the node coordinates: with NorthDir "-X" the first value
            // is −Z and the second −X, otherwise X and −Z; Y is always the elevation.
            double xs = NorthDir == "-X" ? -steelNode.CoordPoint.Z : steelNode.CoordPoint.X;
            double zs = NorthDir == "-X" ? -steelNode.CoordPoint.X : -steelNode.CoordPoint.Z;
            double ys = steelNode.CoordPoint.Y;
            double targetN = 0, targetE = 0, targetEL = 0, angleRotate = 0;
            int tagJointNo = 0;
            bool isUpdate = false;
            // When an origin is stored, the angle shown is the current RotatedAngle minus the
            // stored angle, and the stored targets replace the defaults only if this node is the
            // stored joint.
            if (OpenSTAAD.STAADOrigins.GetOriginValue(Path_STAADOrigins, STAAD.FileName2.Split2("_").First(), ref angleRotate, ref tagJointNo, ref targetN, ref targetE, ref targetEL))
            {
                target_ELDGStation_Elv = STAAD.RotatedAngle - angleRotate;
                if (steelNode.No == tagJointNo)
                {
                    xs = targetN;
                    zs = targetE;
                    ys = targetEL;
                    isUpdate = true;
                }
            }
            OpenSTAAD.FrmRotatenTranslate frm = new OpenSTAAD.FrmRotatenTranslate(NorthDir, target_ELDGStation_Elv, steelNode, xs, zs, ys, STAAD.Unit_L, isUpdate)
            {
                Owner = this
            };
                
            frm.ShowDialog();

            // The marker and its timer are removed once the dialog closes, even when it is
            // cancelled.
            if (_sTAADOriginSymbol != null)
            {
                MainViewPort.Children.Remove(_sTAADOriginSymbol);
            }
            _animTimer.Stop();
            if (!frm.IsOkay)
                return;

            // Without a rotation the angle from the stored origin, or 0, is passed on.
            if (frm.IsRotate)
            {
                target_ELDGStation_Elv = frm.RotateAngle;
            }
            int tagJoint = 0;
            double targetHoronzal = 0, targetVertical = 0;
            double targetStationEl = 0;
            tagJoint = steelNode.No;
            // Dialog targets go back to model axes with these signs; e.g. NorthDir other than
            // "-X", N=10 and E=5 give horizontal 5 and vertical −10.
            if (NorthDir == "-X")
            {
                targetHoronzal = -frm.Target_N;
                targetVertical = -frm.Target_E;
            }
            else
            {
                targetHoronzal = frm.Target_E;
                targetVertical = -frm.Target_N;
            }
            targetStationEl = frm.Target_EL;

            STAAD.RotateAndTranslate(true, STAAD.RefNode, target_ELDGStation_Elv, tagJoint, targetHoronzal, targetStationEl, targetVertical);

            // RotatedAngle accumulates the applied angle negatively, which is what the difference
            // at the stored-origin lookup relies on.
            STAAD.RotatedAngle -= target_ELDGStation_Elv;
            STAAD.RefNode_X = STAAD.RefNode.CoordPoint.X;
            STAAD.RefNode_Y = STAAD.RefNode.CoordPoint.Y;
            STAAD.RefNode_Z = STAAD.RefNode.CoordPoint.Z;

            // The module is rebuilt from the transformed members so its table and steel rows match
            // the new coordinates.
            ModuleDefineTable dlg = null;
            string moduleName = Path.GetFileNameWithoutExtension(STAAD.FilePath) + " (STAAD)";
            ModuleDefineTables.RemoveAll(r => r.Name == moduleName);
            strSteels.RemoveAll(r => r.Module == moduleName);

            dlg = ModuleDefineTable.CreatModulePerSTAADnUpdateBeamTypes(NorthDir, STAAD);
            dlg.Name = moduleName;
            ModuleDefineTables.Add(dlg);

            foreach (SteelMember3D item in STAAD.Members)
            {
                strSteels.Add(new Steel.StrSteel());
                Steel.StrSteel sTAADSteel = strSteels.Last();
                sTAADSteel.Module = moduleName;
                sTAADSteel.North1 = item.North1;
                sTAADSteel.North2 = item.North2;
                sTAADSteel.East1 = item.East1;
                sTAADSteel.East2 = item.East2;
                sTAADSteel.Elev1 = item.Elev1;
                sTAADSteel.Elev2 = item.Elev2;
                sTAADSteel.Size = item.SecName;
                sTAADSteel.BetaDeg = item.BetaDeg;
                sTAADSteel.ID = item.ID;
                sTAADSteel.Name = item.ID.ToString();
            }

            frmSPDFViewer.ModuleDefineTables = frmSPDFViewer.ModuleDefineTables.OrderBy(r => r.Name).ToList();
            cmbPlotGroup.ItemsSource = ModuleDefineTables.OrderBy(r => r.Name);
            cmbPlotGroup.DisplayMemberPath = "Name";
            cmbPlotGroup.SelectedItem = dlg;



            string sMess = "";
            // Integrity problems found after the transform are only reported as a warning; the
            // transform stays applied.
            STAAD.CheckIntegrity(ref sMess, false);
            if (sMess != "")
            {
                MessageBox.Show(sMess, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Replaces any earlier marker with a red cylinder centred on the point, whose diameter
        /// pulses from ANIM_STEP up to a limit taken from the camera.
        /// </summary>
        private void StartCylinderAnimation(Point3D center, double height)
        {
            // 1) تایمر قبلی رو متوقف کن
            _animTimer?.Stop();
            _animTimer = null;

            _animMax = GetDynamicAnimMax(center);


            // 2) اگر سیلندر قبلاً اضافه شده، حذفش کن
            if (_sTAADOriginSymbol != null)
            {
                MainViewPort.Children.Remove(_sTAADOriginSymbol);
                _sTAADOriginSymbol = null;
            }

            // 3) ساخت mesh سیلندر
            _animDiameter = ANIM_STEP;
            _baseDiameter = ANIM_STEP;

            var builderObj = new MeshBuilder();
            builderObj.AddCylinder(
                new Point3D(center.X, center.Y - height / 2.0, center.Z),
                new Point3D(center.X, center.Y + height / 2.0, center.Z),
                _baseDiameter,
                16, true, true);

            // متریال قرمز، اما با Brush که نگه می‌داریم
            _cylinderBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 0, 0));
            _cylinderMaterial = new DiffuseMaterial(_cylinderBrush);

            // The scale is centred on the marker point so the cylinder widens in place rather than
            // drifting.
            _cylinderScale = new ScaleTransform3D(1, 1, 1, center.X, center.Y, center.Z);

            _sTAADOriginSymbol = new ModelVisual3D
            {
                Content = new GeometryModel3D
                {
                    Geometry = builderObj.ToMesh(false),
                    Material = _cylinderMaterial
                },
                Transform = _cylinderScale
            };
            MainViewPort.Children.Add(_sTAADOriginSymbol);

            // 4) تایمر را با همان حلقه‌ی ANIM_STEP فعال کن
            _animTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(200)
            };
             _animTimer.Tick += OnCylinderAnimTick;
            _animTimer.Start();
        }

        /// <summary>
        /// Each 200 ms tick widens the cylinder by one step and restarts at one step once past the
        /// limit; e.g. with a limit of four steps, diameters run 2, 3, 4, 1 steps and alpha 185,
        /// 115, 45, 255.
        /// </summary>
        private void OnCylinderAnimTick(object sender, EventArgs e)
        {
            // (3b) افزایش/بازنشانی قطر
            _animDiameter += ANIM_STEP;
            if (_animDiameter > _animMax)
                _animDiameter = ANIM_STEP;

            // محاسبه ضریب مقیاس
            double scaleFactor = _animDiameter / _baseDiameter;
            // Only X and Z are scaled, so the cylinder gets wider while its height stays fixed.
            _cylinderScale.ScaleX = scaleFactor;
            _cylinderScale.ScaleZ = scaleFactor;

            // محاسبه مقدار A از 255 → 45
            double t = (_animDiameter - _baseDiameter) / (_animMax - _baseDiameter);
            t = Math.Max(0, Math.Min(1, t)); // کلمپ [0–1]
            byte alpha = (byte)(255 - t * (255 - 45));

            // به‌روزرسانی رنگ Brush با شفافیت کاهش‌یافته
            _cylinderBrush.Color = System.Windows.Media.Color.FromArgb(
                alpha,
                255,  // R
                0,    // G
                0);   // B
        }
        /// <summary>
        /// Calculates the maximum animation diameter from the current camera view
        /// </summary>
        private double GetDynamicAnimMax(Point3D targetCenter)
        {

            // A camera that is not a PerspectiveCamera gives a fixed limit of six steps.
            var cam = MainViewPort.Camera as PerspectiveCamera;
            if (cam == null) return ANIM_STEP * 6;
            double dist = (cam.Position - targetCenter).Length;
            double fovRad = cam.FieldOfView * Math.PI / 180.0;
            double visHeightAtTarget = 2 * dist * Math.Tan(fovRad / 2);
            double viewportH = MainViewPort.ActualHeight;
            double worldPerPixel = visHeightAtTarget / viewportH;
            // worldPerPixel times the viewport height is just the visible height, so the limit is
            // 15% of it; e.g. distance 1000 and a 45° field of view give about 828 visible and 124
            // desired, then clamped to 2 to 20 steps.
            double desiredMax = (worldPerPixel * viewportH)*0.15; // 15٪ از ارتفاع تصویر
            return Math.Max(ANIM_STEP * 2, Math.Min(ANIM_STEP * 20, desiredMax));
        }

        /// <summary>
        /// Clears the previous column dimension from both viewports and, for a selected support
        /// with maximum loads, draws a new one in SortViewPort.
        /// </summary>
        private void Show_ColDIM3D_BU(Tools.SUPP_PRITERO sUPP_PRITERO)
        {
            if (colDIM_3D != null)
            {
                foreach (var VTmp in colDIM_3D.V3Ds)
                {
                    SortViewPort.Children.Remove(VTmp);
                    MainViewPort.Children.Remove(VTmp);
                }
                foreach (var VTmp in colDIM_3D.T_V3Ds)
                {
                    SortViewPort.Children.Remove(VTmp);
                    MainViewPort.Children.Remove(VTmp);
                }
            }

            colDIM_3D = null;

            if (sUPP_PRITERO == null || !sUPP_PRITERO.IsSelected)
                return;
            var lOADS_TBL = sUPP_PRITERO.LOADS_TBL_MAX;
            if (lOADS_TBL == null)
                return;

            // Without an OD the pipe size defaults to 3.5·25.4 in mm or 3 otherwise, times GPS;
            // both dimension ends are raised 0.6 times this above the support.
            double nOD = (sUPP_PRITERO.OD != 0 ? sUPP_PRITERO.OD : (EL_PRITERO.UNIT_L == Unit_Ls.mm ? 3.5 * 25.4 : 3)) * GPS;
            int beamId = 0;

            var ptt = new Point3D(0, 0, 0);   ////  بهسازی 2024  05  تعیین نقطه شروع خط کوتاه پائین ستون که المان با توجه به نود خط بالا پیدا شود
            if (STAAD != null)
            {
                // A BEAMNAME such as "Beam-12" gives member 12, whose first node becomes the start
                // point; if no member matches, the start stays at the origin and the column search
                // below is skipped.
                beamId = lOADS_TBL.BEAMNAME.Replace("Beam-", "").ToInt32();
                var rs = STAAD.Members.FirstOrDefault(r => (beamId != 0 && r.ID == beamId));
                if (rs != null)
                {
                    var sn1 = rs.SteelNode1;
                    ptt = new Point3D((sn1.CoordPoint.X + Tools.CII_COOR_TBL.Shift_X) * Tools.EL_PRITERO.GPS,
                    sUPP_PRITERO.PT0.Y + 0.6 * nOD,
                    (sn1.CoordPoint.Z + Tools.CII_COOR_TBL.Shift_Z) * Tools.EL_PRITERO.GPS);
                }
            }

            // Without a beam ID the start is the column nearest by Dis within 6000 in mm (240
            // otherwise) whose Y span strictly contains the load elevation, limited to the current
            // module when STAAD is loaded; with none, nothing is drawn.
            if (beamId == 0)   ////  بهسازی 2024  05  تعیین نقطه شروع خط کوتاه پائین ستون که المان با توجه به نقطه پایین ستون در مسطح پیدا شود و فاصله از 1.5 متر مساوی یا کمتر باشد
            {
                double cine = UNIT_L == Unit_Ls.mm ? 6000 : 240;
                double nrth = NorthDir == "-X" ? -lOADS_TBL.C_NORTH : lOADS_TBL.C_EAST;
                double east = NorthDir == "-X" ? -lOADS_TBL.C_EAST : -lOADS_TBL.C_NORTH;
                double elv = lOADS_TBL.C_EL_TOS;
                var rsColSteel = strSteels.Where(r => r.IsColumn && Dis(nrth, 0, east, r.X1, 0, r.Z1) < cine &&
               elv > Math.Min(r.Y1, r.Y2) && elv < Math.Max(r.Y1, r.Y2)).ToList();
                if (STAAD != null)
                {
                    rsColSteel = rsColSteel.Where(r => r.Module.Equals(moduleDefineTable.Name, StringComparison.OrdinalIgnoreCase)).ToList();
                }
                var rs = rsColSteel.OrderBy(r => Dis(nrth, 0, east, r.X1, 0, r.Z1)).FirstOrDefault();
                if (rs == null)
                    return;
                ptt = new Point3D(rs.X91 * Tools.EL_PRITERO.GPS,
                    sUPP_PRITERO.PT0.Y + 0.6 * nOD,
                    rs.Z91 * Tools.EL_PRITERO.GPS);
            }

            var ptr = new Point3D(sUPP_PRITERO.PT0.X, sUPP_PRITERO.PT0.Y + 0.6 * nOD, sUPP_PRITERO.PT0.Z);
            var adjVec = Point3D.Subtract(ptr, ptt);
            adjVec.Normalize();

            bool isUnitMM = STAAD != null && STAAD.Unit_L == Unit_Ls.ft;
            var axix = new Vector3D(lOADS_TBL.COOR_TBL.COOR_VH.X, lOADS_TBL.COOR_TBL.COOR_VH.Y, lOADS_TBL.COOR_TBL.COOR_VH.Z);
            // A zero-length COOR_VH falls back to the X axis so DIM_3D always gets a usable
            // direction.
            var axi = axix.Length == 0 ? new Vector3D(1, 0, 0) : axix;
            colDIM_3D = new Tools.DIM_3D(ptt, ptr, 0.6 * nOD, 1, axi, isUnitMM);

            foreach (var VTmp in colDIM_3D.V3Ds)
            {
                SortViewPort.Children.Add(VTmp);
            }
            foreach (var VTmp in colDIM_3D.T_V3Ds)
            {
                SortViewPort.Children.Add(VTmp);
            }
        }
    }
}
