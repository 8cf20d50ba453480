/*
 * Turns the input-echo lines of a C2 stress report into SReport's tables: one element row per
 * "From … To" header, plus auxiliary rows for reducers, rigids, bends, SIFs, restraints, hangers,
 * displacements, flanges, equipment limits, allowables, wind, uniform loads and nozzles. Property
 * lines fill local variables, and each new header flushes them into a new element row, with one
 * last flush after the loop. Auxiliary rows take IDs from running counters, and the element stores
 * these counters in its *AUX fields as links. Node names, fallback reducer data and derived fields
 * (unit vectors, dummy line numbers, constrained nodes, rigid tags) follow, and problems are
 * reported through errMsg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalleTro.Extensions;

namespace RalleTro.Tools
{
    public partial class SReport
    {
		/// <summary>
		/// From C2 Output
		/// </summary>
		/// <param name="textlines"></param>
		public void TableFill_INPUTS_CAESARII(List<string> textlines,ref string errMsg)
        {
            // ---------- Variable Definitions ---------- //
            int li = 0, ls = 0, lf = -1;
            // T[1]..T[9] hold the T1–T9 temperatures of the element being read, and index 0 is
            // never used. The array is not cleared when a new header appears, so an element block
            // without a T line keeps the values of the previous element.
            double[] T = new double[10];
            // hp takes the PHyd value, or -1 when it is not numeric. shift, diry and dirz hold the
            // element's DX, DY and DZ after the length factor is applied. diam and thick, like
            // most values here, are never reset between elements and carry forward until a later
            // line overwrites them.
            double hp = 0, diam = 0, thick = 0, shift = 0, diry = 0, dirz = 0;
            // fROM_NODE stays 0 until the first header is read; the flush at the next header and
            // the flush after the loop both test it to know whether an element is pending.
            int fROM_NODE = 0;
            int tO_NODE = 0;
            string[] vs;
            string[] vv;
            string[] temp, temp2;
            // Second-end diameter and wall of a reducer. Both are reset to 0 at every header, so a
            // reducer row only gets values read inside its own block.
            double diam2 = 0, wall2 = 0;
            // P[1]..P[9] hold the P1–P9 pressures. A non-numeric value is stored as -1 rather than
            // left at the old value.
            double[] P = new double[10];
            // rb is the rigid weight, -999 when the text after the marker is not numeric. rfactx,
            // rfacty and rfactz receive vessel direction vectors from ReturnDirVector for nozzle
            // rows.
            double rb = 0, rfactx, rfacty, rfactz;
            double insulthk = 0, insulden = 0, corrosion = 0, fluid = 0, refrathk = 0, refrahden = 0;
            // Bend radius, total bend angle and the angles at up to three bend nodes. The per-node
            // angles and bdang are zeroed at each BEND line; radie is not.
            double radie = 0, bdang = 0, deg1 = 0, deg2 = 0, deg3 = 0;
            // Expansion-joint stiffnesses and effective diameter. They are read only while
            // isEXP_FIL is set and are copied into a CII_EXPJT_TBL row when the element is
            // flushed.
            double axial = 0, ltstiff = 0, bendstiff = 0, torstiff = 0, effdia = 0;
            // These flags record which auxiliary blocks appeared after the current header. The
            // flush reads them to fill the element's *AUX links, and they are all cleared right
            // after each flush.
            bool isREDU_FIL = false, isRIGID_FIL = false, isBEND_FIL = false, isINTERS_FIL = false, isRESU_FIL = false;
            bool isFLAN_FIL = false, isUNIF_FIL = false, isDISP_FIL = false, isEXP_FIL = false, isNodal_FIL = false;
			bool isAllowStress_FIL = false, isEQNOZ_FIL = false, isWind_FIL = false;
			int type = 0;
			// n1–n3 are the bend nodes and matno is the material number; ntempcnt is a scratch
			// node number; sifnode and eqp_node_no serve the SIF and restraint loops; hgr_cnt
			// indexes displacement sub-rows; dumcnt numbers node-name and fallback reducer rows;
			// codeid receives the allowable-stress code ID by reference.
			int k, n1 = 0, n2 = 0, n3 = 0, matno = 0, ntempcnt = 0, sifnode = 0, eqp_node_no = 0, hgr_cnt, dumcnt, codeid;
            // Running counters for auxiliary rows. Each is incremented before use, so IDs start at
            // 1 and an element's *AUX field equals the ID of the row it points to, while 0 in an
            // *AUX field means no link.
            int ref_cnt = 0; int redcnt = 0;int rbcnt = 0;int bendcnt = 0;int resucnt = 0;int intercnt = 0;int dispcnt = 0, hgrcnt = 0, extcnt = 0;
            int flgcnt = 0, allocnt = 0, eqnoz_cnt = 0, wincnt = 0, unicnt = 0, nozzcnt = 0;
            string bltxt = "";
            string bitem1 = "";
            string elname = "";
            // lenunit is read once, from the first header, and then stays fixed for the whole
            // pass. lenfactor scales DX/DY/DZ from that unit; for example "DX= 2.500 ft." gives
            // factor 12 and a stored DX of 30.
            string lenunit = "";
            double lenfactor = 0;
            // Rigid subtype ("VALVE", "FLANGE" or "UNSPECIFIED") from the last Type= line. It is
            // not reset per element, so a rigid with no Type= line inherits the previous subtype.
            string C2_TYPE_RP = "";
            // Weight unit copied onto every rigid row.
            string funits = FUNITS;
            // Holds "PIPE" or "GENERAL" from the last bare marker line. It is used only for
            // versions 5.00/5.20, where a single "Insul=" marker means thickness under PIPE and
            // density otherwise.
            string vpipe = "";
            // Line number, area and pipe spec of the current run. They change only when a header
            // carries a '*' label and otherwise carry over to every following element; the
            // defaults are "UNKNOWN" and "_".
            string snum = "UNKNOWN";
			string sarea = "_";
			string spipes = "_";
			// Direction vector components of an equipment-limit nozzle.
			double xbk, ybk, zbk;

			// The standard starts as ANSI on every call. The material check below may switch it to
			// JIS, and once it is JIS it stays so for the rest of the call.
			EL_PRITERO.GSTD = GSTDs.ANSI;

			// --------- detect special report at first place in case of file mis-match
			List<string> pickwords = new List<string>()
            {
				"ALLOWABLE STRESSES","HANGERS",
                "SIF's & TEE's","RESTRAINTS","DISPLACEMENTS","UNIFORM LOAD","FLANGES",
				"EQUIPMENT LIMITS","WIND","FORCES & MOMENTS",
                "WRC 297 NOZZLES","API 650 NOZZLES","PD 5500 NOZZLES","CUSTOM NOZZLES","REDUCER"
            };
			// ---------- Function Start ---------- //

			CII_EL_TBLs.Clear();
			// All output tables are emptied first, so a second call does not append onto rows from
			// an earlier report.
			CII_RIGID_TBLs.Clear();
			CII_BEND_TBLs.Clear();
			CII_REST_TBLs.Clear();
			L_HANGERS_TBLs.Clear();
			CII_SIFS_TBLs.Clear();
			CII_REDU_TBLs.Clear();
			REF_NODENAME_TBLs.Clear();
			CII_NODENAME_TBLs.Clear();
			CII_COOR_TBLs.Clear();
			CII_NOZZ_TBLs.Clear();
			CII_DISP_TBLs.Clear();
			CII_EXPJT_TBLs.Clear();
			CII_FLAN_TBLs.Clear();
			CII_EQNL_TBLs.Clear();
			CII_ALLO_TBLs.Clear();
			CII_WIND_TBLs.Clear();
			CII_UNIF_TBLs.Clear();
			REST_NOTE_TBLs.Clear();

			// lf and ls come back as the first and last line index of the section; lf stays -1
			// when the section is not found.
			_ReturnRange(13, ref lf, ref ls); // Input Echo has Diam, Wall, Insulation data

			// start extracting data from input echo
			#region <INPUT Echo extracting>
			li = lf - 1; fROM_NODE = 0;

			// Counters are zeroed again before the pass. extcnt, intercnt, wincnt and unicnt are
			// not in this list and rely on their declaration value of 0.
			ref_cnt = 0; rbcnt = 0;
			resucnt = 0; bendcnt = 0;
			hgrcnt = 0; redcnt = 0;
			dispcnt = 0; flgcnt = 0;
			eqnoz_cnt = 0; allocnt = 0;
			nozzcnt = 0;

			// check if it is really input echo of text
			if (lf == -1)
			{
				// Without the section nothing else runs, so every table cleared above stays empty
				// and the method ends with only this message.
				errMsg = "[Input Echo] to be included.";
			}
			else
			{
				string tempstr, valstr;
				// li is incremented first, so the first line examined is lf. Each pass checks the
				// current line against every marker in turn. The section sub-loops below advance
				// li themselves and leave it on the last line they consumed, so later checks in
				// the same pass see that line.
				do
				{
					li++;
					// A header line starts a new element. The element collected so far must be
					// stored before this header's values overwrite the shared variables.
					if (textlines[li].InStr("FROM ") != 0 && textlines[li].InStr(" To ") != 0)
					{
						// Flushes the pending element. The same steps are repeated after the loop
						// for the final element, so a change here must also be made there.
						if (fROM_NODE > 0)
						{
							// EL_ID and EL_REF_SORT are both the running element count, 1, 2, 3 …
							// in text order.
							CII_EL_TBLs.Add(new CII_EL_TBL());
							ref_cnt++;
							CII_EL_TBLs.Last().EL_ID = ref_cnt;
							CII_EL_TBLs.Last().EL_REF_SORT = ref_cnt;

							CII_EL_TBLs.Last().EL_NAME = elname;
							// The note is the second '@'-separated piece of the name, cut at the
							// first '(' and with semicolons removed. Names without '@' get no
							// note.
							vs = elname.Split2("@"); // to show note like '@4CW2">100
							if (vs.Count() > 1) CII_EL_TBLs.Last().EL_NOTE = vs[1].Trim().Split2("(")[0].Replace(";","");

							// The length unit label comes from COOR_UNIT_L, not from the lenunit
							// read off the header.
							CII_EL_TBLs.Last().EL_UNIT_L = COOR_UNIT_L.ToString().ToUpper();

							// These three values come from the most recent header that carried a
							// '*' label.
							CII_EL_TBLs.Last().EL_REF_LINENO = snum;
							CII_EL_TBLs.Last().EL_REF_AREA = sarea;
							CII_EL_TBLs.Last().EL_REF_PIPESPEC = spipes;
							// The deltas stored here were scaled by lenfactor when the header was
							// read.
							CII_EL_TBLs.Last().EL_FROM = fROM_NODE;
							CII_EL_TBLs.Last().EL_TO = tO_NODE;
							CII_EL_TBLs.Last().EL_DX = shift;
							CII_EL_TBLs.Last().EL_DY = diry;
							CII_EL_TBLs.Last().EL_DZ = dirz;

							// The diameter is scaled by LENGTH_CONVF / DIAMETER_CONVF and rounded
							// to 4 decimals. With equal factors a Dia of 168.275 passes through
							// unchanged; with the length factor twice the diameter factor it
							// becomes 336.55.
							CII_EL_TBLs.Last().EL_OD = (diam * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);

							// When no nominal size is found for the diameter, the empty text is
							// replaced by "-1" before PSize is called. The resulting size is also
							// reused for the rigid row below.
							bltxt = diam.NPSFROMOD(INPUT_UNITS_TBL.DIAMETER);
							string cts; if (bltxt == "") cts = "-1"; else cts = bltxt;

							var psize = cts.PSize();
							CII_EL_TBLs.Last().EL_REF_PSIZE = psize;

							// These values are copied as read, with no unit conversion, and keep
							// whatever the last matching line set, even if that line belonged to
							// an earlier element.
							CII_EL_TBLs.Last().EL_THK = thick;
							CII_EL_TBLs.Last().EL_LINERTHK = refrathk;
							CII_EL_TBLs.Last().EL_INSULTHK = insulthk;
							CII_EL_TBLs.Last().EL_CA = corrosion;
							CII_EL_TBLs.Last().EL_FD = fluid;
							CII_EL_TBLs.Last().EL_LINERD = refrahden;
							CII_EL_TBLs.Last().EL_INSULD = insulden;

							CII_EL_TBLs.Last().EL_MATCODE = matno;

							// Temperatures and pressures are copied slot by slot; slot 0 of each
							// array is skipped.
							CII_EL_TBLs.Last().EL_T1 = T[1];
							CII_EL_TBLs.Last().EL_T2 = T[2];
							CII_EL_TBLs.Last().EL_T3 = T[3];
							CII_EL_TBLs.Last().EL_T4 = T[4];
							CII_EL_TBLs.Last().EL_T5 = T[5];
							CII_EL_TBLs.Last().EL_T6 = T[6];
							CII_EL_TBLs.Last().EL_T7 = T[7];
							CII_EL_TBLs.Last().EL_T8 = T[8];
							CII_EL_TBLs.Last().EL_T9 = T[9];

							CII_EL_TBLs.Last().EL_P1 = P[1];
							CII_EL_TBLs.Last().EL_P2 = P[2];
							CII_EL_TBLs.Last().EL_P3 = P[3];
							CII_EL_TBLs.Last().EL_P4 = P[4];
							CII_EL_TBLs.Last().EL_P5 = P[5];
							CII_EL_TBLs.Last().EL_P6 = P[6];
							CII_EL_TBLs.Last().EL_P7 = P[7];
							CII_EL_TBLs.Last().EL_P8 = P[8];
							CII_EL_TBLs.Last().EL_P9 = P[9];
							// hp holds the last PHyd value, or -1 when it was not numeric.
							CII_EL_TBLs.Last().EL_HP = hp;
							// second Element of input echo start
							if (isREDU_FIL)
							{
								// redcnt grows only for flagged elements, so reducer IDs are dense
								// 1..n and EL_REDAUX equals the REDU_ID of this element's row.
								redcnt++;
								CII_EL_TBLs.Last().EL_REDAUX = redcnt;

								CII_REDU_TBLs.Add(new CII_REDU_TBL());
								CII_REDU_TBLs.Last().REDU_ID = redcnt;
								// Both ends' diameters use the same conversion as EL_OD, while
								// wall2 and thick are stored as read.
								CII_REDU_TBLs.Last().REDU_DIA2 = (diam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
								CII_REDU_TBLs.Last().REDU_THK2 = wall2;

								CII_REDU_TBLs.Last().REDU_REF_DIA1 = (diam * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
								CII_REDU_TBLs.Last().REDU_REF_THK1 = thick;
								CII_REDU_TBLs.Last().REDU_REF_FROM = fROM_NODE;
								CII_REDU_TBLs.Last().REDU_REF_TO = tO_NODE;
							}
							else
							{
								CII_EL_TBLs.Last().EL_REDAUX = 0;
							}
							// third Element of input echo start
							if (isRIGID_FIL)
							{
								// Rigid IDs are dense in the same way. RIGI_WGT is -999 when the
								// weight text was not numeric.
								rbcnt++;
								CII_EL_TBLs.Last().EL_RBAUX = rbcnt;

								CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
								CII_RIGID_TBLs.Last().RIGI_ID = rbcnt;
								CII_RIGID_TBLs.Last().RIGI_WGT = rb;
								CII_RIGID_TBLs.Last().RIGI_C2_TYPE_RP = C2_TYPE_RP;
								CII_RIGID_TBLs.Last().RIGI_REF_PSIZE = psize;
								CII_RIGID_TBLs.Last().RIGI_REF_CLASS = "na";
								// The element name and rigid subtype are handed to the row so it
								// can set further fields from them.
								CII_RIGID_TBLs.Last().Set_RBData_Per_EL_NAME(elname, C2_TYPE_RP);
								// Element length as √(DX²+DY²+DZ²), set only for rigid elements;
								// for example DX 300, DY 0, DZ 400 gives 500.
								CII_EL_TBLs.Last().EL_REF_RBL = Math.Pow(Math.Pow(shift, 2) + Math.Pow(diry, 2) + Math.Pow(dirz, 2), 0.5);
								CII_RIGID_TBLs.Last().RIGI_UNIT_WEIGHT = funits;
							}
							else
							{
								CII_EL_TBLs.Last().EL_RBAUX = 0;
							}
							// fourth Element of input echo start
							if (isBEND_FIL)
							{
								// Bend IDs are dense. BEND_REF_NODE is the element's To node,
								// while node1–3 and their angles come from the bend block.
								bendcnt++;
								CII_EL_TBLs.Last().EL_BENDAUX = bendcnt;

								CII_BEND_TBLs.Add(new CII_BEND_TBL());
								CII_BEND_TBLs.Last().BEND_TYPE = type;
								CII_BEND_TBLs.Last().BEND_NODE1 = n1;
								CII_BEND_TBLs.Last().BEND_ANG1 = deg1;
								CII_BEND_TBLs.Last().BEND_NODE2 = n2;
								CII_BEND_TBLs.Last().BEND_ANG2 = deg2;
								CII_BEND_TBLs.Last().BEND_NODE3 = n3;
								CII_BEND_TBLs.Last().BEND_ANG3 = deg3;
								CII_BEND_TBLs.Last().BEND_REF_NODE = tO_NODE;

								CII_BEND_TBLs.Last().BEND_ID = bendcnt;
								CII_BEND_TBLs.Last().BEND_R = radie;
								// bdang is zeroed at each BEND line, but radie keeps the last
								// Radius= read.
								CII_BEND_TBLs.Last().BEND_DEG = bdang;
							}
							else
							{
								CII_EL_TBLs.Last().EL_BENDAUX = 0;
							}
							// fifth Element of input echo start
							if (isINTERS_FIL)
							{
								// intercnt counts SIF rows over the whole pass, so the element
								// stores the ID of the last SIF row added so far, not a
								// per-element number. If an earlier element had two SIF blocks and
								// this one has one, the links are 2 and 3.
								CII_EL_TBLs.Last().EL_INTERSAUX = intercnt;
							}
							else
							{
								CII_EL_TBLs.Last().EL_INTERSAUX = 0;
							}
							// six Element of input echo start
							if (isRESU_FIL)
							{
								// resucnt rises once per RESTRAINTS block, and every row of that
								// block has REST_ID equal to it, so this link selects all of the
								// element's restraint rows.
								CII_EL_TBLs.Last().EL_RESAUX = resucnt;
							}
							else
							{
								CII_EL_TBLs.Last().EL_RESAUX = 0;
							}
							// Expansion-joint rows are numbered like reducers. The stiffness
							// values are not reset between joints and keep the last values read.
							if (isEXP_FIL)
							{
								extcnt++;
								CII_EL_TBLs.Last().EL_EJAUX = extcnt;

								CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
								CII_EXPJT_TBLs.Last().EXPJ_ID = extcnt;
								CII_EXPJT_TBLs.Last().EXPJ_AX_STIFF = axial;
								CII_EXPJT_TBLs.Last().EXPJ_TRANS_STIFF = ltstiff;
								CII_EXPJT_TBLs.Last().EXPJ_BEND_STIFF = bendstiff;
								CII_EXPJT_TBLs.Last().EXPJ_TOR_STIFF = torstiff;
								CII_EXPJT_TBLs.Last().EXPJ_EFF_DIA = effdia;
							}
							else
							{
								CII_EL_TBLs.Last().EL_EJAUX = 0;
							}
							// seventh Element of input echo start
							if (isDISP_FIL)
							{
								// dispcnt matches the DISP_ID of the ten-row groups built in the
								// displacement block.
								CII_EL_TBLs.Last().EL_DISAUX = dispcnt;
							}
							else
							{
								CII_EL_TBLs.Last().EL_DISAUX = 0;
							}
							// flgcnt counts flange rows, one per Location line, so the element
							// points to the last flange row of its block.
							if (isFLAN_FIL) CII_EL_TBLs.Last().EL_FLGAUX = flgcnt;
							else CII_EL_TBLs.Last().EL_FLGAUX = 0;
							// The equipment-limit, allowable, wind, uniform-load and nozzle
							// counters each match the *_ID of rows created in their blocks. These
							// counters are never reset, so an element with two nozzle blocks links
							// only to the second.
							if (isEQNOZ_FIL) CII_EL_TBLs.Last().EL_EQNLAUX = eqnoz_cnt;
							else CII_EL_TBLs.Last().EL_EQNLAUX = 0;
							if (isAllowStress_FIL) CII_EL_TBLs.Last().EL_ALLOWAUX = allocnt;
							else CII_EL_TBLs.Last().EL_ALLOWAUX = 0;
							if (isWind_FIL) CII_EL_TBLs.Last().EL_WINAUX = wincnt;
							else CII_EL_TBLs.Last().EL_WINAUX = 0;
							if (isUNIF_FIL) CII_EL_TBLs.Last().EL_UNIAUX = unicnt;
							else CII_EL_TBLs.Last().EL_UNIAUX = 0;
							if (isNodal_FIL) CII_EL_TBLs.Last().EL_NOZZAUX = nozzcnt;
							else CII_EL_TBLs.Last().EL_NOZZAUX = 0;
						}

						#region <initializing ELEMENT AUX DATA per new element data reading>
						// Clearing the flags here, after the flush, makes each auxiliary block
						// count only for the element whose header came before it.
						isBEND_FIL = false;
						isINTERS_FIL = false;
						isRIGID_FIL = false;
						isRESU_FIL = false;
						isEXP_FIL = false;
						isREDU_FIL = false;
						diam2 = 0; wall2 = 0;
						isDISP_FIL = false;
						isFLAN_FIL = false;
						isEQNOZ_FIL = false;
						isAllowStress_FIL = false;
						isWind_FIL = false;
						isUNIF_FIL = false;
						isNodal_FIL = false;
						// The element name is cleared, so an element without an "Element Name="
						// line gets an empty name rather than the previous one.
						elname = "";
						#endregion

						// A header carrying '*' after " To " holds a label. SplitShowLineNo splits
						// it into area, pipe spec and line number by reference, honouring
						// IsAreaUsedAsKey and IsPipeSpecUsedAsKey.
						if (textlines[li].Contains("*"))
						{
							var vsa = textlines[li].Split2(" To ");
							if ((vsa.Count() > 1) && vsa[1].Contains("*"))
							{
								CII_EL_TBL.SplitShowLineNo(vsa[1].Trim().EXTAFTER("*"), IsAreaUsedAsKey, ref sarea, IsPipeSpecUsedAsKey, ref spipes, ref snum);
							}
						}
						// int.Parse throws a FormatException if the text after "From " or " To "
						// is not a plain integer, which ends the whole method.
						fROM_NODE = int.Parse(textlines[li].EXTAFTER("From "));
						tO_NODE = int.Parse(textlines[li].EXTAFTER(" To "));

						// Deltas are reset per element, so a missing DX, DY or DZ stays 0.
						shift = 0.0; diry = 0.0; dirz = 0.0;
						// tempstr is the tail of the header from about its first 'D' onward, which
						// holds the DX/DY/DZ fields and the unit.
						vs = textlines[li].Split('D');
						tempstr = textlines[li].Right(textlines[li].Length - vs[0].Length + 1);
						// for CAESARII ver. 3.6
						if (lenunit == "")
						{
							// The unit is the last whitespace token of that tail: "ft" or "ft."
							// gives 12, "m" or "m." gives 1000, and anything else gives 1, so a
							// header ending in a number leaves the deltas unscaled.
							vs = tempstr.SplitSpace(1);
							lenunit = vs[vs.Length - 1];
							if (lenunit == "ft" || lenunit == "ft.") lenfactor = 12.0;
							else if (lenunit == "m" || lenunit == "m.") lenfactor = 1000.0;
							else lenfactor = 1.0;
						}
						// An empty result means the marker is absent and the delta stays 0;
						// float.Parse throws on non-numeric text.
						valstr = tempstr.EXTAFTER("DX=");
						if (valstr != "")
						{
							shift = float.Parse(valstr) * lenfactor;
						}
						valstr = tempstr.EXTAFTER("DY=");
						if (valstr != "")
						{
							diry = float.Parse(valstr) * lenfactor;
						}
						valstr = tempstr.EXTAFTER("DZ=");
						if (valstr != "")
						{
							dirz = float.Parse(valstr) * lenfactor;
						}
						// A delta still at 0 is looked for on the next line, which covers headers
						// whose deltas continue there.
						if (shift == 0.0)
						{
							valstr = textlines[li + 1].EXTAFTER("DX=");
							if (valstr != "")
							{
								shift = float.Parse(valstr) * lenfactor;
							}
						}
						if (diry == 0.0)
						{
							valstr = textlines[li + 1].EXTAFTER("DY=");
							if (valstr != "")
							{
								diry = float.Parse(valstr) * lenfactor;
							}
						}
						if (dirz == 0.0)
						{
							valstr = textlines[li + 1].EXTAFTER("DZ=");
							if (valstr != "")
							{
								dirz = float.Parse(valstr) * lenfactor;
							}
						}
						// If all three deltas are still 0, lines from the header to the end of the
						// section are scanned, and the first line that yields any non-zero delta
						// ends the search.
						if (shift == 0.0 && diry == 0.0 && dirz == 0.0)
						{
							for (k = li; k < ls; k++)
							{
								valstr = textlines[k].EXTAFTER("DX=");
								if (valstr != "")
								{
									shift = float.Parse(valstr) * lenfactor;
								}
								valstr = textlines[k].EXTAFTER("DY=");
								if (valstr != "")
								{
									diry = float.Parse(valstr) * lenfactor;
								}
								valstr = textlines[k].EXTAFTER("DZ=");
								if (valstr != "")
								{
									dirz = float.Parse(valstr) * lenfactor;
								}
								if (shift != 0.0 || diry != 0.0 || dirz != 0.0)
									break;
							}
						}
					}

					// These exact marker lines set vpipe for the old Insul= format below.
					if (textlines[li] == "PIPE") vpipe = "PIPE";
					if (textlines[li] == "GENERAL") vpipe = "GENERAL";
					// The name may continue on the next line. That line is appended without a
					// space unless it starts a known block or is a section title, and only the
					// text after the last "Element Name=" is kept.
					if (textlines[li].Contains("Element Name="))
					{
						bltxt = textlines[li];
						if (!textlines[li + 1].StartsWith("--------------------------------------") && !textlines[li + 1].StartsWith("GENERAL")
						  && !textlines[li + 1].StartsWith("RIGID  Weight=") && !textlines[li + 1].StartsWith("PHyd=") && !textlines[li + 1].Contains("BEND at ")
						  && !textlines[li + 1].StartsWith("E= ") && !textlines[li + 1].StartsWith("Insul Thk=") && !pickwords.Contains(textlines[li + 1]))
						{
							bltxt += textlines[li + 1];
						}
						elname = bltxt.Split2("Element Name=").Last();
					}
					// Lines with "Eff Dia=" belong to expansion joints and are excluded here, so
					// such a line never changes diam even if it also contains "Dia=". Dia uses
					// float.Parse, which throws on non-numeric text.
					if (textlines[li].InStr("Dia=") != 0 && textlines[li].InStr("Eff Dia=") == 0)
					{
						diam = (float.Parse(textlines[li].EXTAFTER("Dia=")));
					}
					if (textlines[li].InStr("Wall=") != 0)
					{
						thick = (textlines[li].EXTAFTER("Wall=").ToDouble());
					}
					if (textlines[li].InStr("Diam2=") != 0)
					{
						diam2 = (textlines[li].EXTAFTER("Diam2=").ToDouble());
					}
					if (textlines[li].InStr("Wall2=") != 0)
					{
						wall2 = (textlines[li].EXTAFTER("Wall2=").ToDouble());
					}
					if (textlines[li].Contains("Refract. Thk="))
					{
						refrathk = (textlines[li].EXTAFTER("Refract. Thk=").ToDouble());
					}
					if (textlines[li].Contains("Refract. Den="))
					{
						refrahden = (float.Parse(textlines[li].EXTAFTER("Refract. Den=")));
					}
					// In versions 5.00 and 5.20 a single "Insul=" marker is read as thickness when
					// the last marker line was PIPE and as density otherwise. Other versions use
					// separate Thk and Den markers.
					if (PGMVer == "5.00" || PGMVer == "5.20")
					{
						if (textlines[li].InStr("Insul=") != 0)
						{
							if (vpipe == "PIPE")
							{
								insulthk = (float.Parse(textlines[li].EXTAFTER("Insul=")));
							}
							else
							{
								insulden = (float.Parse(textlines[li].EXTAFTER("Insul=")));
							}
						}
					}
					else
					{
						if (textlines[li].InStr("Insul Thk=") != 0)
						{
							insulthk = (float.Parse(textlines[li].EXTAFTER("Insul Thk=")));
						}
						if (textlines[li].InStr("Insul Den=") != 0)
						{
							insulden = (float.Parse(textlines[li].EXTAFTER("Insul Den=")));
						}
					}
					if (textlines[li].InStr("Cor=") != 0)
					{
						corrosion = (float.Parse(textlines[li].EXTAFTER("Cor=")));
					}

					// T1..T9 are looked for on every line. If parsing fails, a bare "-" gives 0;
					// anything else sets errMsg and leaves the previous value in place, and
					// reading continues.
					for (k = 1; k < 10; k++)
					{
						if (textlines[li].InStr("T" + k + "=") != 0)
						{
							try
							{
								T[k] = (float.Parse(textlines[li].EXTAFTER("T" + k + "=")));
							}
							catch
							{
								var tempstr2 = textlines[li].EXTAFTER("T" + k + "=");
								if (tempstr2 == "-") T[k] = 0;
								else errMsg = "Unexpected error occured during reading temperature data.";
							}

						}
					}
					// A non-numeric pressure is stored as -1 so it can be told apart from 0.
					for (k = 1; k < 10; k++)
					{
						if (textlines[li].InStr("P" + k + "=") != 0)
						{
							tempstr = textlines[li].EXTAFTER("P" + k + "=");
							if (tempstr.IsNumeric())
							{
								P[k] = (float.Parse(textlines[li].EXTAFTER("P" + k + "=")));
							}
							else
							{
								P[k] = -1;
							}
						}
					}
					if (textlines[li].InStr("PHyd=") != 0)
					{
						tempstr = textlines[li].EXTAFTER("PHyd=");
						if (tempstr.IsNumeric())
						{
							hp = (float.Parse(textlines[li].EXTAFTER("PHyd=")));
						}
						else
						{
							hp = -1;
						}
					}
					// The fluid density marker depends on the version in the same way as the
					// insulation markers.
					if (PGMVer == "5.00" || PGMVer == "5.20")
					{
						if (textlines[li].InStr("Fluid=") != 0)
						{
							fluid = float.Parse(textlines[li].EXTAFTER("Fluid="));
						}
					}
					else
					{
						if (textlines[li].InStr("Fluid Den=") != 0)
						{
							fluid = (float.Parse(textlines[li].EXTAFTER("Fluid Den=")));
						}
					}
					// bitem1 is the text between the first ")" and "E=", or "N/A" when empty.
					// matno is the number inside "Mat= ( … )", or 0 when not numeric; for example
					// "Mat= (106)A106 B E= …" gives matno 106.
					if (textlines[li].InStr("Mat=") != 0)
					{
						bitem1 = textlines[li].EXTBETWEEN(")", "E=");
						if (bitem1 == "") bitem1 = "N/A";
						bltxt = textlines[li].EXTBETWEEN("Mat= (", ")");
						if (bltxt.IsNumeric())
							matno = bltxt.ToInt32();
						else
							matno = 0;
						// The JIS switch needs a material number above 600 and a name containing
						// "JIS". For one licensed company, a short list of material names also
						// triggers the switch.
						if (!(EL_PRITERO.GSTD == GSTDs.JIS))
						{
							if (matno > 600) // JIS code standard shifting point
							{
								if (bitem1.Contains("JIS")) { EL_PRITERO.GSTD = GSTDs.JIS; }
							}
							if (MyLicense.Company == Companies.SELTATOR)
								if (matno > 600 && (bitem1.Contains("STPG370") || bitem1.Contains("STPY400") || bitem1.Contains("SUS304TP") || bitem1.Contains("SUS316LTP")))
									EL_PRITERO.GSTD = GSTDs.JIS;
						}
					}
					// A bare REDUCER line flags the element; the second-end values come from the
					// Diam2= and Wall2= lines in the same block.
					if (textlines[li].Trim() == "REDUCER")
					{
						isREDU_FIL = true;
					}
					// The marker has two spaces, and a non-numeric weight becomes -999.
					if (textlines[li].InStr("RIGID  Weight=") != 0)
					{
						isRIGID_FIL = true;
						tempstr = textlines[li].EXTAFTER("RIGID  Weight=");
						if (tempstr.IsNumeric()) rb = (tempstr.ToDouble());
						else rb = -999;

					}
					// "Type=Flange Valve" is tested before plain flange, so it counts as VALVE.
					// Only a type that is neither valve nor unspecified ends up as FLANGE.
					if (textlines[li].Contains("Type=Valve") || textlines[li].Contains("Type=Flange") ||  textlines[li].Contains("Type=Unspecified"))
					{
						if (textlines[li].Contains("Type=Flange Valve") || textlines[li].Contains("Type=Valve"))
							C2_TYPE_RP = "VALVE";
						else if (textlines[li].Contains("Type=Unspecified"))
							C2_TYPE_RP = "UNSPECIFIED";
						else
							C2_TYPE_RP = "FLANGE";
					}
					// Stiffness lines are read only after this flag is set in the current block.
					if (textlines[li].InStr("EXPANSION JOINT") != 0)
					{
						isEXP_FIL = true;
					}
					if (isEXP_FIL && textlines[li].InStr("Axial K= ") != 0)
						axial = (textlines[li].EXTAFTER("Axial K= ").ToDouble());
					if (isEXP_FIL && textlines[li].InStr("Trans K= ") != 0)
						ltstiff = (textlines[li].EXTAFTER("Trans K= ").ToDouble());
					if (isEXP_FIL && textlines[li].InStr("Bend K= ") != 0)
						bendstiff = (textlines[li].EXTAFTER("Bend K= ").ToDouble());
					if (isEXP_FIL && textlines[li].InStr("Tors K= ") != 0)
						torstiff = (textlines[li].EXTAFTER("Tors K= ").ToDouble());
					if (isEXP_FIL && textlines[li].InStr("Eff Dia=") != 0)
						effdia = (textlines[li].EXTAFTER("Eff Dia=").ToDouble());

					// Node numbers and angles are zeroed per bend. type is 1 for single-flanged, 2
					// for double-flanged and 0 otherwise.
					if (textlines[li].InStr("BEND at ") != 0)
					{
						isBEND_FIL = true;
						n1 = 0; n2 = 0; n3 = 0;
						bdang = 0.0;
						deg1 = 0.0; deg2 = 0.0; deg3 = 0.0;
						bltxt = ""; tempstr = "";
						if (textlines[li].StartsWith("SINGLE FLANGED BEND at ") == true)
							type = 1;
						else if (textlines[li].StartsWith("DOUBLE FLANGED BEND at ") == true)
							type = 2;
						else
							type = 0;

						// Lines are skipped until the next one contains "Radius="; a bend block
						// without such a line runs li past the end of the list and throws.
						while (textlines[li + 1].InStr("Radius=") == 0)
						{
							li++;
						}
						// The Radius line, and each following line while the next one contains
						// "Angle/Node", are joined with spaces into bltxt, so values split over
						// lines can be read from one string.
						do
						{
							li++;
							bltxt += textlines[li] + " ";
						}
						while (textlines[li + 1].InStr("Angle/Node") != 0);
						// One extra line may be appended: a bare number, a Seam/Wl Factor line, or
						// the numeric part before "User K-factor=".
						if (textlines[li + 1].IsNumeric() == true)
						{
							li++;
							bltxt += textlines[li];
						}
						else if (textlines[li + 1].Contains("Seam= ") && textlines[li + 1].Contains("Wl Factor= "))
						{
							li++;
							bltxt += textlines[li];
						}
						else if (textlines[li + 1].InStr("User K-factor=") > 0)
						{
							tempstr = textlines[li + 1].Split2("User K-factor=")[0];
							if (tempstr.IsNumeric())
							{
								li++;
								bltxt += tempstr;
							}
						}

						if (bltxt.Contains("Radius= "))
						{
							radie = bltxt.EXTAFTER("Radius= ").ToDouble();
						}
						if (bltxt.Contains("Bend Angle= "))
						{
							bdang = bltxt.EXTAFTER("Bend Angle= ").ToDouble();
						}
						if (bltxt.Contains("Angle/Node @1= "))
						{
							deg1 = bltxt.EXTAFTER("Angle/Node @1= ").ToDouble();
							// The node number is the second space-delimited token after the
							// marker; for example "45.000 20 …" gives angle 45 and node 20.
							tempstr = bltxt.Split2("Angle/Node @1= ")[1].Trim();
							n1 = tempstr.EXTBETWEEN(" ", " ").ToInt32();

							// FOR SMART PLANT INTERFACE
							if (bdang > 0 && deg1 > 0 && Math.Abs(bdang / deg1 - 2) < 0.05)
							{
								// A node angle near half the bend angle is replaced by -2.0202
								// when |bdang/deg − 2| < 0.05. So 90/45 = 2 and 90/44 ≈ 2.045 are
								// replaced, while 90/43 ≈ 2.093 is not; the same test applies to
								// all three nodes.
								deg1 = -2.0202;
							}
						}
						if (bltxt.Contains("Angle/Node @2= "))
						{
							deg2 = bltxt.EXTAFTER("Angle/Node @2= ").ToDouble();
							tempstr = bltxt.Split2("Angle/Node @2= ")[1].Trim();
							n2 = tempstr.EXTBETWEEN(" ", " ").ToInt32();

							// FOR SMART PLANT INTERFACE
							if (bdang > 0 && deg2 > 0 && Math.Abs(bdang / deg2 - 2) < 0.05)
							{
								deg2 = -2.0202;
							}
						}
						if (bltxt.Contains("Angle/Node @3= "))
						{
							deg3 = bltxt.EXTAFTER("Angle/Node @3= ").ToDouble();
							tempstr = bltxt.Split2("Angle/Node @3= ")[1].Trim();
							n3 = tempstr.EXTBETWEEN(" ", " ").ToInt32();

							// FOR SMART PLANT INTERFACE
							if (bdang > 0 && deg3 > 0 && Math.Abs(bdang / deg3 - 2) < 0.05)
							{
								deg3 = -2.0202;
							}
						}
					}

					// Each SIF block adds exactly one row: lines are read until a "Node" line
					// gives a positive node, and the loop ends as soon as that row is added.
					if (textlines[li].InStr("SIF's & TEE's") != 0)
					{
						isINTERS_FIL = true;
						sifnode = 0;
						do
						{
							li++;
							tempstr = "";
							bitem1 = "";
							if (textlines[li].InStr("Node") != 0)
							{
								// Tokens after the node number are joined as the type text, and
								// the next line is passed as extra text; with only two tokens the
								// type is "N/S". GetTYPECODE returns the type code and fills the
								// pad thickness and in/out factors by reference.
								vs = textlines[li].Split2(" ");
								sifnode = int.Parse(vs[1]);
								if (vs.Length >= 3)
								{
									tempstr = string.Join(" ", vs.Where((r, x) => x > 1).Select(r => r));
									bitem1 = textlines[li + 1];
								}
								else
								{
									tempstr = "N/S";
								}
							}
							if (sifnode > 0)
							{
								intercnt++;
								var lnkey = 0;
								double thk_reinf = 0;
								double intensi = 0;
								double outensi = 0;
								lnkey = CII_SIFS_TBL.GetTYPECODE(tempstr, bitem1, ref thk_reinf, ref intensi, ref outensi);

								CII_SIFS_TBLs.Add(new CII_SIFS_TBL { SIFS_ID = intercnt, SIFS_REF_NODE = sifnode, SIFS_REF_TYPECODE = lnkey,
									SIFS_RPAD_THK = thk_reinf, SIFS_LN_KEY = 1, SIFS_I = intensi, SIFS_O = outensi });
							}
						}
						while (sifnode == 0);
					}
					// All Node lines of one RESTRAINTS block share REST_ID = resucnt and are
					// numbered 1, 2 … in REST_ID_SUB.
					if (textlines[li].InStr("RESTRAINTS") != 0)
					{
						isRESU_FIL = true;
						resucnt++;

						eqp_node_no = 0;
						// The loop runs while li is below ls, the next line is not an element
						// header (starting with "From " and containing " To "), and the next line
						// is not a section title. The same condition ends every section loop
						// below.
						do
						{
							li++;
							// "Nozzle Node" lines are excluded. "CNode" is replaced by "-", so
							// "Node 30 +Y CNode 40" reads node 30, not 40.
							if (textlines[li].IndexOf("Node") != -1 && textlines[li].IndexOf("Nozzle Node") == -1)
							{
								ntempcnt = int.Parse(textlines[li].Replace("CNode", "-").EXTAFTER("Node"));
								CII_REST_TBLs.Add(new CII_REST_TBL());

								CII_REST_TBLs.Last().REST_ID = resucnt;
								CII_REST_TBLs.Last().REST_ID_SUB = ++eqp_node_no; CII_REST_TBLs.Last().REST_NODE = ntempcnt;
								// CNODE, Mu, Gap and the stiffnesses default to 0 when their
								// marker is absent.
								tempstr = textlines[li].EXTAFTER("CNode");
								if (tempstr == "") CII_REST_TBLs.Last().REST_CNODE = 0;
								else CII_REST_TBLs.Last().REST_CNODE = tempstr.ToInt32();
								tempstr = textlines[li].EXTAFTER("Mu =");
								if (tempstr == "") CII_REST_TBLs.Last().REST_MU = 0;
								else CII_REST_TBLs.Last().REST_MU = tempstr.ToDouble();
								// The tag may sit on the same line or on the next one.
								if ((textlines[li].InStr("Tag = ") > 0))
								{
									vs = textlines[li].Split2("Tag = ");
									if (vs.Length > 1) CII_REST_TBLs.Last().REST_TAG = vs[1];
								}
								else if ((textlines[li + 1].InStr("Tag = ") > 0))
								{
									vs = textlines[li + 1].Split(new string[] { "Tag = " }, StringSplitOptions.None);
									if (vs.Length > 1) CII_REST_TBLs.Last().REST_TAG = vs[1];
								}
								tempstr = textlines[li].EXTAFTER("Gap=");
								if (tempstr == "") CII_REST_TBLs.Last().REST_GAP = 0;
								else CII_REST_TBLs.Last().REST_GAP = tempstr.ToDouble();

								// The restraint type text is the third whitespace token, "+Y" in
								// the example above; GetC2RestType maps it to a numeric type.
								vs = textlines[li].SplitSpace(1);
								CII_REST_TBLs.Last().REST_TYPE_S = vs[2];
								CII_REST_TBLs.Last().REST_TYPE = CII_REST_TBL.GetC2RestType(CII_REST_TBLs.Last().REST_TYPE_S);

								// "Kr=" is the fallback when "K=" is absent, and the yield
								// stiffness is read the same way.
								tempstr = textlines[li].EXTAFTER("K=");
								if (tempstr == "") tempstr = textlines[li].EXTAFTER("Kr=");
								if (tempstr == "") CII_REST_TBLs.Last().REST_STIFF = 0;
								else CII_REST_TBLs.Last().REST_STIFF = tempstr.ToDouble();
								tempstr = textlines[li].EXTAFTER("Yield K=");
								if (tempstr == "") tempstr = textlines[li].EXTAFTER("Yield Kr=");
								if (tempstr == "") CII_REST_TBLs.Last().REST_STIFF2 = 0;
								else CII_REST_TBLs.Last().REST_STIFF2 = tempstr.ToDouble();
								tempstr = textlines[li].EXTAFTER("Yield Force=");
								if (tempstr == "")
								{
									// For types 36 to 38 the yield force may be on later lines, so
									// li advances until it is found or the block ends. Other types
									// without it get 0.
									switch (CII_REST_TBLs.Last().REST_TYPE)
									{
										case 36:
										case 37:
										case 38:
											do
											{
												li++; tempstr = textlines[li].EXTAFTER("Yield Force=");
											} while (tempstr == "" && li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
											if (tempstr != "") CII_REST_TBLs.Last().REST_YFORCE = tempstr.ToDouble();
											else CII_REST_TBLs.Last().REST_YFORCE = 0;
											break;
										default:
											CII_REST_TBLs.Last().REST_YFORCE = 0;
											break;
									}
								}
								else
								{
									CII_REST_TBLs.Last().REST_YFORCE = tempstr.ToDouble();
								}

								// If the line holds fewer than three vector components, the next
								// line is appended and li advances past it.
								if (textlines[li].InStr("Dir Vec=") != 0)
								{
									bltxt = textlines[li].Split(new string[] { "Dir Vec=" }, StringSplitOptions.None)[1];
									temp = bltxt.Split2(" ");

									if (temp.Count() < 3)
									{
										li++; bltxt = bltxt + " " + textlines[li];
										temp = bltxt.Split2(" ");
									}
									CII_REST_TBLs.Last().REST_DIR_X = temp[0].ToDouble();
									CII_REST_TBLs.Last().REST_DIR_Y = temp[1].ToDouble();
									CII_REST_TBLs.Last().REST_DIR_Z = temp[2].ToDouble();
								}
								else
								{
									// For types 36 to 38 the vector may start on the next line. If
									// it also wraps, li moves two lines and that line is appended.
									if (CII_REST_TBLs.Last().REST_TYPE >= 36 && CII_REST_TBLs.Last().REST_TYPE <= 38)
									{
										if (textlines[li + 1].InStr("Dir Vec=") != 0)
										{
											bltxt = textlines[li + 1].Split(new string[] { "Dir Vec=" }, StringSplitOptions.None)[1];
											temp2 = bltxt.Split2(" ");
											if (temp2.Count() < 3)
											{
												li += 2; bltxt = bltxt + " " + textlines[li];
												temp2 = bltxt.Split2(" ");
											}
											CII_REST_TBLs.Last().REST_DIR_X = temp2[0].ToDouble();
											CII_REST_TBLs.Last().REST_DIR_Y = temp2[1].ToDouble();
											CII_REST_TBLs.Last().REST_DIR_Z = temp2[2].ToDouble();
										}
									}

								}
							}

						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}

					// HANGERS must start the line. hgrcnt numbers the block and becomes the
					// HGR_PTR of every hanger in it.
					if (textlines[li].InStr("HANGERS") == 1)
					{
						hgrcnt++;

						do
						{
							li++;
							//Hanger Node          =      1 Hanger Table         =      0 
							if (textlines[li].InStr("Hanger Node =") != 0)
							{
								// Each "Hanger Node =" line starts a new row, and the following
								// field lines fill the last row. A field line before any node line
								// would call Last() on an empty list and throw.
								ntempcnt = int.Parse(textlines[li].EXTAFTER("Hanger Node ="));
								L_HANGERS_TBLs.Add(new L_HANGERS_TBL());
								L_HANGERS_TBLs.Last().STRESSFILE = JOBNAME;
								L_HANGERS_TBLs.Last().UPDATE_TIME = FDate;
								L_HANGERS_TBLs.Last().NODE = ntempcnt;
								L_HANGERS_TBLs.Last().HGR_PTR = hgrcnt;
							}
							//Hanger Table         =      0
							if (textlines[li].InStr("Hanger Table =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Hanger Table =");
								L_HANGERS_TBLs.Last().HGR_TABLE = tempstr.ToDouble().ToInt32();
							}
							//Hanger Connecting Node =      0
							if (textlines[li].InStr("Hanger Connecting Node =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Hanger Connecting Node =");
								L_HANGERS_TBLs.Last().CNODE = tempstr.ToInt32();
							}
							//Available Space      =              0.000 m.            
							if (textlines[li].InStr("Available Space =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Available Space =");
								// Available space is rounded to whole units for millimetre
								// elements and to one decimal otherwise.
								if (EL_PRITERO.UNIT_L == Unit_Ls.mm)
								{
									L_HANGERS_TBLs.Last().AVAIL_SPACE = tempstr.ToDouble().Round(0);
								}
								else
								{
									L_HANGERS_TBLs.Last().AVAIL_SPACE = tempstr.ToDouble().Round(1);
								}
							}
							//Allowed Load Variation=     25.000 %            
							if (textlines[li].InStr("Allowed Load Variation =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Allowed Load Variation =");
								L_HANGERS_TBLs.Last().LOAD_VARI_LMT = tempstr.ToDouble();
							}
							//Rigid Supt Criteria =   1  Displacement=        0.000 m.           
							if (textlines[li].InStr("Rigid Supt Criteria = ") != 0)
							{
								L_HANGERS_TBLs.Last().HGR_RIG = textlines[li].EXTAFTER("Rigid Supt Criteria = ").ToDouble();
							}
							//Max Allowed Travel =           0.000 m.
							if (textlines[li].InStr("Max Allowed Travel = ") != 0)
							{
								L_HANGERS_TBLs.Last().HGR_MXTRAVEL = textlines[li].EXTAFTER("Max Allowed Travel = ").ToDouble();
							}
							//    Hanger #         No. Hangers =     1.000 T
							if (textlines[li].InStr("No. Hangers =") != 0)
							{
								var tempint = (((textlines[li].EXTAFTER("No. Hangers =").ToDouble()).ToInt32()));
								// A count of 0 is stored as 1.
								L_HANGERS_TBLs.Last().NUMREQ = tempint == 0 ? 1 : tempint;
							}
							//Short Range Flag = 0.0           
							if (textlines[li].InStr("Short Range Flag = ") != 0)
							{
								// The flag is stored as its absolute integer value.
								L_HANGERS_TBLs.Last().HGR_SHORT = textlines[li].EXTAFTER("Short Range Flag = ").ToDouble().ToInt32().Abs();
							}
							//User Operating Load =  0.31595618E+03 kg.
							if (textlines[li].InStr("User Operating Load = ") != 0)
							{
								tempstr = textlines[li].EXTAFTER("User Operating Load = ");
								L_HANGERS_TBLs.Last().HGR_USEROL = tempstr.ToDouble();
							}
							//Mult. Case Design Option =      1
							if (textlines[li].InStr("Mult. Case Design Option = ") != 0)
							{
								L_HANGERS_TBLs.Last().HGR_IMULTIOPTS = textlines[li].EXTAFTER("Mult. Case Design Option = ").ToDouble().ToInt32();
							}
							//Free Node =            0      1
							if (textlines[li].InStr("Free Node =") != 0)
							{
								// The first non-zero free node goes to HGR_FREEN1, and any later
								// one goes to HGR_FREEN2, replacing an earlier second value.
								var ntempcnt2 = (((textlines[li].EXTAFTER("Free Node =").ToDouble()).ToInt32()));
								if (ntempcnt2 != 0)
								{
									if (L_HANGERS_TBLs.Last().HGR_FREEN1 == 0) L_HANGERS_TBLs.Last().HGR_FREEN1 = ntempcnt2;
									else L_HANGERS_TBLs.Last().HGR_FREEN2 = ntempcnt2;
								}
							}
							//Free Code =       101010
							if (textlines[li].InStr("Free Code = ") != 0)
							{
								L_HANGERS_TBLs.Last().HGR_DOF1 = (((textlines[li].EXTAFTER("Free Code = ").ToDouble()).ToInt32()));
							}
							//Spring Rate =             134.1 kg/mm(Ref)           
							if (textlines[li].InStr("Spring Rate =") != 0)
							{
								// The unit is the text after "Spring Rate = " followed by the
								// value as extracted, so it is found only when the line spells
								// them that way; the cold load unit below is found the same way.
								tempstr = textlines[li].EXTAFTER("Spring Rate =");
								L_HANGERS_TBLs.Last().SPRING_RATE_USER = tempstr.ToDouble();
								tempstr = textlines[li].EXTAFTER("Spring Rate = " + tempstr);
								L_HANGERS_TBLs.Last().SRUNITS = tempstr;
							}
							//Theoretical Cold Load =           1316.6 mm/m kg.
							if (textlines[li].InStr("Theoretical Cold Load =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Theoretical Cold Load =");
								// double.Parse throws a FormatException if the cold load text is
								// not a number.
								L_HANGERS_TBLs.Last().COLD_LOAD_USER = double.Parse(tempstr);
								tempstr = textlines[li].EXTAFTER("Theoretical Cold Load = " + tempstr);
								L_HANGERS_TBLs.Last().FUNITS = tempstr;
							}
							//Constant Effort Support Load = 621.6 kg.
							if (textlines[li].InStr("Constant Effort Support Load =") != 0)
							{
								tempstr = textlines[li].EXTAFTER("Constant Effort Support Load =");
								L_HANGERS_TBLs.Last().CONST_LOAD_USER = tempstr.ToDouble();
							}
							//Tag = 1TC-100(25.4)          
							if (textlines[li].InStr("Tag = ") != 0)
							{
								// The tag is the trimmed text after "Tag = ".
								temp = textlines[li].Split(new string[] { "Tag = " }, StringSplitOptions.None);
								if (temp.Count() != 0)
								{
									L_HANGERS_TBLs.Last().HGR_TAG = temp[1].Trim();
								}
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					// Each Node line adds ten rows with DISP_ID_SUB 0 to 9 and DISP_LN_KEY
					// numbered 1, 2 … across the block. Every line, the Node line included, is
					// then passed to TableFill with the current node to fill in values.
					if (textlines[li].Trim() == "DISPLACEMENTS")
					{
						isDISP_FIL = true;
						dispcnt++;
						hgr_cnt = 0;
						int tsum = 0;
						do
						{
							li++;
							if (textlines[li].Trim().StartsWith("Node"))
							{
								ntempcnt = textlines[li].EXTAFTER("Node").ToInt32();
								hgr_cnt = 0;
								for (; hgr_cnt < 10; hgr_cnt++)
								{
									tsum++;
									CII_DISP_TBLs.Add(new CII_DISP_TBL { DISP_ID = dispcnt, DISP_ID_SUB = hgr_cnt, DISP_NODE = ntempcnt, DISP_LN_KEY = tsum });
								}
							}
							// Lines before the first Node line use whatever ntempcnt held from
							// earlier parsing.
							CII_DISP_TBL.TableFill(CII_DISP_TBLs, ntempcnt, textlines[li]);
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					// isFLAN_FIL is set only when a Location line is found, so a block without one
					// leaves the element unlinked.
					if (textlines[li].Trim() == "FLANGES")
					{
						isFLAN_FIL = false; tempstr = "";
						do
						{
							li++;
							//Location= To G/C=1096.0 Unrestrained ODCorroded Method= Peq                            
							//Bolt Area= 223.4 mm^2 Bolt Circle= 929.6 Bolt Number= 20 Pressure Area= 755619.4 mm^2
							//Flange Temperature DT= 200. C T1= 174. C T2= 20 T3= 20 T4= 20 T5= 20         
							//Bolt Temperature BT= 20. C T1= 174. C T2= 20 T3= 20 T4= 20 T5= 20         
							//; Bolt Mat= 1.7709                   
							//; Flange Class= 230.              
							//SYC= 276.1 SY1= 240.3
							//(1)= 19.72   -> 230.   (2)= 42.72   -> 230.   (3)= 65.72   -> 230. ,ASME Edition 2010, Appl. Type = Pressure 
							bltxt = textlines[li].Trim();
							if (bltxt.StartsWith("Location= "))
							{
								flgcnt++;
								// FLAN_FACE is 1 for "Location= To", 0 for "Location= From" and 2
								// otherwise; face 2 uses the From node like face 0.
								int temploc = bltxt.StartsWith("Location= To") ? 1 : bltxt.StartsWith("Location= From") ? 0 : 2;
								ntempcnt = temploc == 1 ? tO_NODE : fROM_NODE;
								CII_FLAN_TBLs.Add(new CII_FLAN_TBL { FLAN_ID = flgcnt, FLAN_LN_KEY = 1, FLAN_FACE = temploc, FLAN_NODE = ntempcnt,
									FLAN_BCD = bltxt.EXTAFTER("G/C= ").ToDouble() });
								// FLAN_METHOD is written only for Peq; otherwise the row keeps the
								// value CII_FLAN_TBL gives it.
								if (bltxt.Contains("Method= Peq")) CII_FLAN_TBLs.Last().FLAN_METHOD = 0; // 0:Method-Peq, 1:Method-Statistical
								isFLAN_FIL = true;
							}
							else if (bltxt.StartsWith("Bolt Area= "))
							{
								CII_FLAN_TBLs.Last().FLAN_AREA = bltxt.EXTAFTER("Bolt Area= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SYC = bltxt.EXTAFTER("SYC= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY1 = bltxt.EXTAFTER("SY1= ").ToDouble();
							}
							else if (bltxt.StartsWith("SY2= "))
							{
								CII_FLAN_TBLs.Last().FLAN_SY2 = bltxt.EXTAFTER("SY2= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY3 = bltxt.EXTAFTER("SY3= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY4 = bltxt.EXTAFTER("SY4= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY5 = bltxt.EXTAFTER("SY5= ").ToDouble();
							}
							else if (bltxt.StartsWith("SY6= "))
							{
								CII_FLAN_TBLs.Last().FLAN_SY6 = bltxt.EXTAFTER("SY6= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY7 = bltxt.EXTAFTER("SY7= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY8 = bltxt.EXTAFTER("SY8= ").ToDouble();
								CII_FLAN_TBLs.Last().FLAN_SY9 = bltxt.EXTAFTER("SY9= ").ToDouble();
							}
							// For the Peq method every line is searched for up to 24
							// temperature/pressure pairs keyed "( 1)=" … "(24)=". The number is
							// right-aligned in two columns, so k=7 gives "( 7)=" and k=12 gives
							// "(12)=".
							if (isFLAN_FIL && CII_FLAN_TBLs.Last().FLAN_METHOD == 0)
							{
								bltxt = bltxt.Replace("T/P table", "").Trim();
								if (bltxt.Contains("Class/Grade= ")) CII_FLAN_TBLs.Last().FLAN_CLASS = bltxt.EXTAFTER("Class/Grade= ");
								for (k = 1; k <= 24; k++)
								{
									string data_source = string.Format("({0}{1})=", new string(' ', 2 - k.ToString().Length), k);
									if (bltxt.Contains(data_source))
									{
										// Reflection writes FLAN_T01..FLAN_T24 and
										// FLAN_P01..FLAN_P24, so CII_FLAN_TBL must declare those
										// fields; a missing field makes GetField return null and
										// the SetValue call throw.
										typeof(CII_FLAN_TBL).GetField("FLAN_T" + k.ToString("00")).SetValue(CII_FLAN_TBLs.Last(),
											bltxt.EXTAFTER(data_source).ToDouble());

										// The pressure is read from this pair's segment only: it
										// is the value after "-> " in the text following the key,
										// cut at the next '(' when the key starts the line.
										if (bltxt.StartsWith(data_source)) tempstr = bltxt.Replace(data_source, "").Split('(')[0];
										else tempstr = bltxt.Split2(data_source)[1];

										typeof(CII_FLAN_TBL).GetField("FLAN_P" + k.ToString("00")).SetValue(CII_FLAN_TBLs.Last(),
											tempstr.EXTAFTER("-> ").ToDouble());
									}
								}
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					if (textlines[li].Trim() == "EQUIPMENT LIMITS")
					{
						// One row group per limit block. LN_KEY is 1 for a row created on the
						// block's first line and 4 for later rows.
						isEQNOZ_FIL = true; eqnoz_cnt++;
						int itemp = 0;
						do
						{
							if (itemp == 0) itemp = 1;
							else itemp = 4;
							li++;
							bltxt = textlines[li].Trim();
							// Rows start on "Nozzle Node =" lines, and the other fields go to the
							// last row. Interact. Mtd sets the category: 0 for Absolute, 1 for
							// SRSS, 2 for Unity Check.
							if (bltxt.StartsWith("Nozzle Node ="))
							{
								CII_EQNL_TBLs.Add(new CII_EQNL_TBL { EQNL_ID = eqnoz_cnt, EQNL_LN_KEY = itemp, EQNL_NODE = bltxt.EXTAFTER("Nozzle Node =").ToInt32() });
							}
							if (bltxt.Contains("Interact. Mtd= Absolute")) CII_EQNL_TBLs.Last().EQNL_CATE = 0;
							if (bltxt.Contains("Interact. Mtd= SRSS")) CII_EQNL_TBLs.Last().EQNL_CATE = 1;
							if (bltxt.Contains("Interact. Mtd= Unity Check")) CII_EQNL_TBLs.Last().EQNL_CATE = 2;
							//Direction Vector= 0. +/-1. 0.            
							//FA= 41163.4 N FB = 2962.8 N FC= 15069.8 N
							//MA= 15428.8 N*m MB = 7396.6 N*m MC= 7398.2 N*m
							if (bltxt.Contains("FA= ")) CII_EQNL_TBLs.Last().EQNL_FA = bltxt.EXTAFTER("FA= ").ToDouble();
							if (bltxt.Contains("FB= ")) CII_EQNL_TBLs.Last().EQNL_FB = bltxt.EXTAFTER("FB= ").ToDouble();
							if (bltxt.Contains("FC= ")) CII_EQNL_TBLs.Last().EQNL_FC = bltxt.EXTAFTER("FC= ").ToDouble();
							if (bltxt.Contains("MA= ")) CII_EQNL_TBLs.Last().EQNL_MA = bltxt.EXTAFTER("MA= ").ToDouble();
							if (bltxt.Contains("MB= ")) CII_EQNL_TBLs.Last().EQNL_MB = bltxt.EXTAFTER("MB= ").ToDouble();
							if (bltxt.Contains("MC= ")) CII_EQNL_TBLs.Last().EQNL_MC = bltxt.EXTAFTER("MC= ").ToDouble();

							// The next line is appended before ReturnDirVector parses the three
							// components, which handles vectors that wrap.
							if (bltxt.Contains("Direction Vector= "))
							{
								ReturnDirVector(bltxt.Split(new string[] { "Direction Vector= " }, StringSplitOptions.None)[1] + " "
								+ textlines[li + 1].Trim(), out xbk, out ybk, out zbk);
								CII_EQNL_TBLs.Last().EQNL_VX = xbk; CII_EQNL_TBLs.Last().EQNL_VY = ybk; CII_EQNL_TBLs.Last().EQNL_VZ = zbk;
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					#region <ALLOWABLE STRESSES>
					// ALLOWABLE STRESSES Sc= 11700.0      Sh1=  11700.0      Sh2=  11700.0      Sh3=  11700.0      
					// Sh4=      .0      Sh5=      .0      Sh6=      .0      Sh7=      .0      Sh8=      .0      
					// Sh9=      .0      F1= 1.0000F2= 1.0000F3= 1.0000F4= 1.0000F5= 1.0000F6= 1.0000F7= 1.0000F8= 1.0000F9= 1.0000Sy=24680.0                  
					#endregion
					codeid = 3;
					// codeid is reset to 3 before each check, and IsIncludingCodeID examines the
					// line after the title and may change it by reference. A title whose next line
					// fails the check is not parsed.
					if (textlines[li].Trim() == "ALLOWABLE STRESSES" && CII_ALLO_TBL.IsIncludingCodeID(textlines[li + 1].Trim(),ref codeid))
					{
						isAllowStress_FIL = true;
						allocnt++;
						// One row per block, tagged with C2_SOURCE_VER.
						CII_ALLO_TBLs.Add(new CII_ALLO_TBL { ALLO_ID = allocnt, ALLO_LN_KEY = 1, ALLO_2_6_CODEID = codeid, ALLO_C2_SOURCE_VER = C2_SOURCE_VER });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							// Sc, Sh1..Sh9, F1..F9 and Sy may appear on any line of the block, and
							// each is taken from the text after its marker.
							if (bltxt.Contains("Sc= ")) CII_ALLO_TBLs.Last().ALLO_1_1_SC = bltxt.EXTAFTER("Sc= ").ToDouble(); // BASIC ALLOW STRESS
							if (bltxt.Contains("Sh1= ")) CII_ALLO_TBLs.Last().ALLO_1_2_SH1 = bltxt.EXTAFTER("Sh1= ").ToDouble(); // basic alloable stress at temp1
							if (bltxt.Contains("Sh2= ")) CII_ALLO_TBLs.Last().ALLO_1_3_SH2 = bltxt.EXTAFTER("Sh2= ").ToDouble(); // basic alloable stress at temp2
							if (bltxt.Contains("Sh3= ")) CII_ALLO_TBLs.Last().ALLO_1_4_SH3 = bltxt.EXTAFTER("Sh3= ").ToDouble();
							if (bltxt.Contains("Sh4= ")) CII_ALLO_TBLs.Last().ALLO_3_1_SH4 = bltxt.EXTAFTER("Sh4= ").ToDouble();
							if (bltxt.Contains("Sh5= ")) CII_ALLO_TBLs.Last().ALLO_3_2_SH5 = bltxt.EXTAFTER("Sh5= ").ToDouble();
							if (bltxt.Contains("Sh6= ")) CII_ALLO_TBLs.Last().ALLO_3_3_SH6 = bltxt.EXTAFTER("Sh6= ").ToDouble();
							if (bltxt.Contains("Sh7= ")) CII_ALLO_TBLs.Last().ALLO_3_4_SH7 = bltxt.EXTAFTER("Sh7= ").ToDouble();
							if (bltxt.Contains("Sh8= ")) CII_ALLO_TBLs.Last().ALLO_3_5_SH8 = bltxt.EXTAFTER("Sh8= ").ToDouble();
							if (bltxt.Contains("Sh9= ")) CII_ALLO_TBLs.Last().ALLO_3_6_SH9 = bltxt.EXTAFTER("Sh9= ").ToDouble();

							if (bltxt.Contains("F1= ")) CII_ALLO_TBLs.Last().ALLO_1_5_RF1 = bltxt.EXTAFTER("F1= ").ToDouble();
							if (bltxt.Contains("F2= ")) CII_ALLO_TBLs.Last().ALLO_1_6_RF2 = bltxt.EXTAFTER("F2= ").ToDouble();
							if (bltxt.Contains("F3= ")) CII_ALLO_TBLs.Last().ALLO_2_1_RF3 = bltxt.EXTAFTER("F3= ").ToDouble();
							if (bltxt.Contains("F4= ")) CII_ALLO_TBLs.Last().ALLO_4_1_RF4 = bltxt.EXTAFTER("F4= ").ToDouble();
							if (bltxt.Contains("F5= ")) CII_ALLO_TBLs.Last().ALLO_4_2_RF5 = bltxt.EXTAFTER("F5= ").ToDouble();
							if (bltxt.Contains("F6= ")) CII_ALLO_TBLs.Last().ALLO_4_3_RF6 = bltxt.EXTAFTER("F6= ").ToDouble();
							if (bltxt.Contains("F7= ")) CII_ALLO_TBLs.Last().ALLO_4_4_RF7 = bltxt.EXTAFTER("F7= ").ToDouble();
							if (bltxt.Contains("F8= ")) CII_ALLO_TBLs.Last().ALLO_4_5_RF8 = bltxt.EXTAFTER("F8= ").ToDouble();
							if (bltxt.Contains("F9= ")) CII_ALLO_TBLs.Last().ALLO_4_6_RF9 = bltxt.EXTAFTER("F9= ").ToDouble();

							if (bltxt.Contains("Sy= ")) CII_ALLO_TBLs.Last().ALLO_2_3_SY = bltxt.EXTAFTER("Sy= ").ToDouble();
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					#region <WIND>=>only local data is available
					//WIND                                               Wind Shape=  .000 Wind Drag=    .00000(Include Insul.Thk) Insul Shape Fx=  .000 Fy=  .000 Fz=  .000
					#endregion
					if (textlines[li].Trim() == "WIND")
					{
						// One row per WIND block; only the shape factor is read.
						isWind_FIL = true;
						wincnt++;
						CII_WIND_TBLs.Add(new CII_WIND_TBL { WIND_ID = wincnt });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							if (bltxt.Contains("Wind Shape= ")) CII_WIND_TBLs.Last().WIND_SHAPEF = bltxt.EXTAFTER("Wind Shape= ").ToDouble();
							// This test runs on every line, so the category becomes 2 whenever the
							// shape factor is 0 at that point, including lines before "Wind
							// Shape=" is seen.
							if (CII_WIND_TBLs.Last().WIND_SHAPEF == 0.0) CII_WIND_TBLs.Last().WIND_CATE = 2;
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					#region <UNIFORM LOAD>
					//UNIFORM LOAD    (dir= gravity acc.)
					//Non-Uniform dirs defined later... 
					//General Acceleration not defined
					#endregion
					if (textlines[li].Trim() == "UNIFORM LOAD")
					{
						isUNIF_FIL = true;
						unicnt++;
						// One row per block. last_UNIF and tp hold the row and its type once for
						// the reflection calls below.
						CII_UNIF_TBLs.Add(new CII_UNIF_TBL { UNIF_ID = unicnt, UNIF_LN_KEY = 1 });
						var last_UNIF = CII_UNIF_TBLs.Last();
						Type tp = typeof(CII_UNIF_TBL);
						do
						{
							li++;
							bltxt = textlines[li].Trim();
							// For vector k, "Vectork  in G-s" (two spaces) sets UNIF_GFLAGk to 1,
							// and "Xk Dir = ", "Yk Dir = " and "Zk Dir = " set UNIF_Xk, UNIF_Yk
							// and UNIF_Zk; for example "Y2 Dir = -1.0" gives UNIF_Y2 = -1.
							for (k = 1; k <= 9; k++) // Vector 1~9 recognition flag for in g-s unit
							{
								if (bltxt.Contains(string.Format("Vector{0}  in G-s", k)))
								{
									tp.GetField(string.Format("UNIF_GFLAG{0}", k)).SetValue(last_UNIF, 1);
								}
								if (bltxt.Contains(string.Format("X{0} Dir = ", k)))
								{
									tp.GetField(string.Format("UNIF_X{0}", k)).SetValue(last_UNIF, 
										bltxt.EXTAFTER(string.Format("X{0} Dir = ", k)).ToDouble());
								}
								if (bltxt.Contains(string.Format("Y{0} Dir = ", k)))
								{
									tp.GetField(string.Format("UNIF_Y{0}", k)).SetValue(last_UNIF,
										bltxt.EXTAFTER(string.Format("Y{0} Dir = ", k)).ToDouble());
								}
								if (bltxt.Contains(string.Format("Z{0} Dir = ", k)))
								{
									tp.GetField(string.Format("UNIF_Z{0}", k)).SetValue(last_UNIF,
										bltxt.EXTAFTER(string.Format("Z{0} Dir = ", k)).ToDouble());
								}
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}

					// NOZZ_TYPE 0, 1, 2 and 3 mark the WRC 297, API 650, PD 5500 and custom
					// blocks. Each block adds one row, and the lines after it fill that row.
					if (textlines[li].Trim() == "WRC 297 NOZZLES")
					{
						isNodal_FIL = true;
						nozzcnt++;
						CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL { NOZZ_ID = nozzcnt, NOZZ_TYPE = 0 });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							if (bltxt.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last().NOZZ_NODE = bltxt.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last().NOZZ_CNODE = bltxt.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last().NOZZ_N_OD = bltxt.EXTAFTER("Nozzle OD = ").ToDouble();
							if (bltxt.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_N_THK = bltxt.EXTAFTER("Nozzle Thk = ").ToDouble();
							if (bltxt.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last().NOZZ_V_OD = bltxt.EXTAFTER("Vessel OD = ").ToDouble();
							if (bltxt.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_V_THK = bltxt.EXTAFTER("Vessel Thk = ").ToDouble();
							if (bltxt.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_08 = bltxt.EXTAFTER("Vessel Pad Thk = ").ToDouble();
							if (bltxt.Contains("Distance to Support = ")) CII_NOZZ_TBLs.Last().NOZZ_10 = bltxt.EXTAFTER("Distance to Support = ").ToDouble();
							if (bltxt.Contains("Distance to Opposite Support = ")) CII_NOZZ_TBLs.Last().NOZZ_11 = bltxt.EXTAFTER("Distance to Opposite Support = ").ToDouble();
							if (bltxt.Contains("Vessel Temp = ")) CII_NOZZ_TBLs.Last().NOZZ_15 = bltxt.EXTAFTER("Vessel Temp = ").ToDouble();
							if (bltxt.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last().NOZZ_16 = bltxt.EXTAFTER("Vessel Mat = ").ToDouble();
							// Vessel direction vectors go to NOZZ_12..NOZZ_14, with the next line
							// appended in case the vector wraps.
							if (bltxt.Contains("Vessel Dir Vec = "))
							{
								ReturnDirVector(bltxt.Split(new string[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " "
								+ textlines[li + 1].Trim(), out rfactx, out rfacty, out rfactz);
								CII_NOZZ_TBLs.Last().NOZZ_12 = rfactx;
								CII_NOZZ_TBLs.Last().NOZZ_13 = rfacty;
								CII_NOZZ_TBLs.Last().NOZZ_14 = rfactz;
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					// API 650 rows use the numbered fields differently: NOZZ_13 and NOZZ_14 hold
					// the specific gravity and expansion coefficient, not direction components,
					// and NOZZ_09 holds the Reinforcing 1/2 value.
					if (textlines[li].Trim() == "API 650 NOZZLES")
					{
						isNodal_FIL = true;
						nozzcnt++;
						CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL { NOZZ_ID = nozzcnt, NOZZ_TYPE = 1 });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							if (bltxt.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last().NOZZ_NODE = bltxt.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Tank Connecting Node =")) CII_NOZZ_TBLs.Last().NOZZ_CNODE = bltxt.EXTAFTER("Tank Connecting Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last().NOZZ_N_OD = bltxt.EXTAFTER("Nozzle OD = ").ToDouble();
							if (bltxt.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_N_THK = bltxt.EXTAFTER("Nozzle Thk = ").ToDouble();
							if (bltxt.Contains("Tank OD = ")) CII_NOZZ_TBLs.Last().NOZZ_V_OD = bltxt.EXTAFTER("Tank OD = ").ToDouble();
							if (bltxt.Contains("Tank Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_V_THK = bltxt.EXTAFTER("Tank Thk = ").ToDouble();
							if (bltxt.Contains("Reinforcing 1/2 = ")) CII_NOZZ_TBLs.Last().NOZZ_09 = bltxt.EXTAFTER("Reinforcing 1/2 = ").ToDouble();
							if (bltxt.Contains("Nozzle Height = ")) CII_NOZZ_TBLs.Last().NOZZ_10 = bltxt.EXTAFTER("Nozzle Height = ").ToDouble();
							if (bltxt.Contains("Fluid Height = ")) CII_NOZZ_TBLs.Last().NOZZ_11 = bltxt.EXTAFTER("Fluid Height = ").ToDouble();
							if (bltxt.Contains("Fluid Specific Gravity = ")) CII_NOZZ_TBLs.Last().NOZZ_13 = bltxt.EXTAFTER("Fluid Specific Gravity = ").ToDouble();
							if (bltxt.Contains("Tank Exp. Coef. = ")) CII_NOZZ_TBLs.Last().NOZZ_14 = bltxt.EXTAFTER("Tank Exp. Coef. = ").ToDouble();
							if (bltxt.Contains("Delta Temperature = ")) CII_NOZZ_TBLs.Last().NOZZ_15 = bltxt.EXTAFTER("Delta Temperature = ").ToDouble();
							if (bltxt.Contains("Tank Elastic Modulus = ")) CII_NOZZ_TBLs.Last().NOZZ_16 = bltxt.EXTAFTER("Tank Elastic Modulus = ").ToDouble();
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
					if (textlines[li].Trim() == "PD 5500 NOZZLES")
					{
						isNodal_FIL = true;
						nozzcnt++;
						CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL { NOZZ_ID = nozzcnt, NOZZ_TYPE = 2 });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							if (bltxt.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last().NOZZ_NODE = bltxt.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last().NOZZ_CNODE = bltxt.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last().NOZZ_N_OD = bltxt.EXTAFTER("Nozzle OD = ").ToDouble();
							if (bltxt.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_N_THK = bltxt.EXTAFTER("Nozzle Thk = ").ToDouble();
							if (bltxt.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last().NOZZ_V_OD = bltxt.EXTAFTER("Vessel OD = ").ToDouble();
							if (bltxt.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_V_THK = bltxt.EXTAFTER("Vessel Thk = ").ToDouble();
							if (bltxt.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_08 = bltxt.EXTAFTER("Vessel Pad Thk = ").ToDouble();
							if (bltxt.Contains("Distance to Support = ")) CII_NOZZ_TBLs.Last().NOZZ_10 = bltxt.EXTAFTER("Distance to Support = ").ToDouble();
							if (bltxt.Contains("Distance to Opposite Support = ")) CII_NOZZ_TBLs.Last().NOZZ_11 = bltxt.EXTAFTER("Distance to Opposite Support = ").ToDouble();
							if (bltxt.Contains("Vessel Temp = ")) CII_NOZZ_TBLs.Last().NOZZ_15 = bltxt.EXTAFTER("Vessel Temp = ").ToDouble();
							if (bltxt.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last().NOZZ_16 = bltxt.EXTAFTER("Vessel Mat = ").ToDouble();
							if (bltxt.Contains("Vessel Dir Vec = "))
							{
								ReturnDirVector(bltxt.Split(new string[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " "
								+ textlines[li + 1].Trim(), out rfactx, out rfacty, out rfactz);

								CII_NOZZ_TBLs.Last().NOZZ_12 = rfactx;
								CII_NOZZ_TBLs.Last().NOZZ_13 = rfacty;
								CII_NOZZ_TBLs.Last().NOZZ_14 = rfactz;
							}
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}

					// Custom nozzle rows also store the four stiffnesses in NOZZ_19..NOZZ_22.
					if (textlines[li].Trim() == "CUSTOM NOZZLES")
					{
						isNodal_FIL = true;
						nozzcnt++;
						CII_NOZZ_TBLs.Add(new CII_NOZZ_TBL { NOZZ_ID = nozzcnt, NOZZ_TYPE = 3 });

						do
						{
							li++;
							bltxt = textlines[li].Trim();
							if (bltxt.Contains("Nozzle Node =")) CII_NOZZ_TBLs.Last().NOZZ_NODE = bltxt.EXTAFTER("Nozzle Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle Connecting Node =")) CII_NOZZ_TBLs.Last().NOZZ_CNODE = bltxt.EXTAFTER("Nozzle Connecting Node =").ToDouble().ToInt32();
							if (bltxt.Contains("Nozzle OD = ")) CII_NOZZ_TBLs.Last().NOZZ_N_OD = bltxt.EXTAFTER("Nozzle OD = ").ToDouble();
							if (bltxt.Contains("Nozzle Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_N_THK = bltxt.EXTAFTER("Nozzle Thk = ").ToDouble();
							if (bltxt.Contains("Vessel OD = ")) CII_NOZZ_TBLs.Last().NOZZ_V_OD = bltxt.EXTAFTER("Vessel OD = ").ToDouble();
							if (bltxt.Contains("Vessel Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_V_THK = bltxt.EXTAFTER("Vessel Thk = ").ToDouble();
							if (bltxt.Contains("Vessel Pad Thk = ")) CII_NOZZ_TBLs.Last().NOZZ_08 = bltxt.EXTAFTER("Vessel Pad Thk = ").ToDouble();
							if (bltxt.Contains("Vessel Mat = ")) CII_NOZZ_TBLs.Last().NOZZ_16 = bltxt.EXTAFTER("Vessel Mat = ").ToDouble();
							if (bltxt.Contains("Vessel Dir Vec = "))
							{
								ReturnDirVector(bltxt.Split(new string[] { "Vessel Dir Vec = " }, StringSplitOptions.None)[1] + " "
								+ textlines[li + 1].Trim(), out rfactx, out rfacty, out rfactz);

								CII_NOZZ_TBLs.Last().NOZZ_12 = rfactx;
								CII_NOZZ_TBLs.Last().NOZZ_13 = rfacty;
								CII_NOZZ_TBLs.Last().NOZZ_14 = rfactz;
							}
							if (bltxt.Contains("Axial Stiffness = ")) CII_NOZZ_TBLs.Last().NOZZ_19 = bltxt.EXTAFTER("Axial Stiffness = ").ToDouble();
							if (bltxt.Contains("In-Plane Stiffness = ")) CII_NOZZ_TBLs.Last().NOZZ_20 = bltxt.EXTAFTER("In-Plane Stiffness = ").ToDouble();
							if (bltxt.Contains("Out-of-Plane Stiffness = ")) CII_NOZZ_TBLs.Last().NOZZ_21 = bltxt.EXTAFTER("Out-of-Plane Stiffness = ").ToDouble();
							if (bltxt.Contains("Torsional Stiffness = ")) CII_NOZZ_TBLs.Last().NOZZ_22 = bltxt.EXTAFTER("Torsional Stiffness = ").ToDouble();
						}
						while (li <= ls - 1 && (textlines[li + 1].InStr("From ") != 1 || textlines[li + 1].InStr(" To ") == 0) && !pickwords.Contains(textlines[li + 1]));
					}
				}
				while (li < ls);

				#region <last element of input echo>
				// The last element has no following header to trigger a flush, so it is stored
				// here with the same steps as inside the loop.
				if (fROM_NODE > 0)
				{
					CII_EL_TBLs.Add(new CII_EL_TBL());
					ref_cnt++;
					CII_EL_TBLs.Last().EL_ID = ref_cnt;
					CII_EL_TBLs.Last().EL_REF_SORT = ref_cnt;

					CII_EL_TBLs.Last().EL_NAME = elname;
					vs = elname.Split2("@");
					if (vs.Count() > 1) CII_EL_TBLs.Last().EL_NOTE = vs[1].Trim().Split2("(")[0].Replace(";", "");

					CII_EL_TBLs.Last().EL_UNIT_L = COOR_UNIT_L.ToString().ToUpper();

					CII_EL_TBLs.Last().EL_REF_LINENO = snum;
					CII_EL_TBLs.Last().EL_REF_AREA = sarea;
					CII_EL_TBLs.Last().EL_REF_PIPESPEC = spipes;
					CII_EL_TBLs.Last().EL_FROM = fROM_NODE;
					CII_EL_TBLs.Last().EL_TO = tO_NODE;
					CII_EL_TBLs.Last().EL_DX = shift;
					CII_EL_TBLs.Last().EL_DY = diry;
					CII_EL_TBLs.Last().EL_DZ = dirz;

					CII_EL_TBLs.Last().EL_OD = (diam * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);

					bltxt = diam.NPSFROMOD(INPUT_UNITS_TBL.DIAMETER);
					string cts; if (bltxt == "") cts = "-1"; else cts = bltxt;

					var psize = cts.PSize();
					CII_EL_TBLs.Last().EL_REF_PSIZE = psize;

					CII_EL_TBLs.Last().EL_THK = thick;
					CII_EL_TBLs.Last().EL_LINERTHK = refrathk;
					CII_EL_TBLs.Last().EL_INSULTHK = insulthk;
					CII_EL_TBLs.Last().EL_CA = corrosion;
					CII_EL_TBLs.Last().EL_FD = fluid;
					CII_EL_TBLs.Last().EL_LINERD = refrahden;
					CII_EL_TBLs.Last().EL_INSULD = insulden;

					CII_EL_TBLs.Last().EL_MATCODE = matno;

					CII_EL_TBLs.Last().EL_T1 = T[1];
					CII_EL_TBLs.Last().EL_T2 = T[2];
					CII_EL_TBLs.Last().EL_T3 = T[3];
					CII_EL_TBLs.Last().EL_T4 = T[4];
					CII_EL_TBLs.Last().EL_T5 = T[5];
					CII_EL_TBLs.Last().EL_T6 = T[6];
					CII_EL_TBLs.Last().EL_T7 = T[7];
					CII_EL_TBLs.Last().EL_T8 = T[8];
					CII_EL_TBLs.Last().EL_T9 = T[9];

					CII_EL_TBLs.Last().EL_P1 = P[1];
					CII_EL_TBLs.Last().EL_P2 = P[2];
					CII_EL_TBLs.Last().EL_P3 = P[3];
					CII_EL_TBLs.Last().EL_P4 = P[4];
					CII_EL_TBLs.Last().EL_P5 = P[5];
					CII_EL_TBLs.Last().EL_P6 = P[6];
					CII_EL_TBLs.Last().EL_P7 = P[7];
					CII_EL_TBLs.Last().EL_P8 = P[8];
					CII_EL_TBLs.Last().EL_P9 = P[9];
					CII_EL_TBLs.Last().EL_HP = hp;

					if (isREDU_FIL)
					{
						redcnt++;
						CII_EL_TBLs.Last().EL_REDAUX = redcnt;

						CII_REDU_TBLs.Add(new CII_REDU_TBL());
						CII_REDU_TBLs.Last().REDU_ID = redcnt;
						CII_REDU_TBLs.Last().REDU_DIA2 = (diam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
						CII_REDU_TBLs.Last().REDU_THK2 = wall2;

						CII_REDU_TBLs.Last().REDU_REF_DIA1 = (diam * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
						CII_REDU_TBLs.Last().REDU_REF_THK1 = thick;
						CII_REDU_TBLs.Last().REDU_REF_FROM = fROM_NODE;
						CII_REDU_TBLs.Last().REDU_REF_TO = tO_NODE;
					}
					else
					{
						CII_EL_TBLs.Last().EL_REDAUX = 0;
					}
					if (isRIGID_FIL)
					{
						rbcnt++;
						CII_EL_TBLs.Last().EL_RBAUX = rbcnt;

						CII_RIGID_TBLs.Add(new CII_RIGID_TBL());
						CII_RIGID_TBLs.Last().RIGI_ID = rbcnt;
						CII_RIGID_TBLs.Last().RIGI_WGT = rb;
						CII_RIGID_TBLs.Last().RIGI_C2_TYPE_RP = C2_TYPE_RP;
						CII_RIGID_TBLs.Last().RIGI_REF_PSIZE = psize;
						CII_RIGID_TBLs.Last().RIGI_REF_CLASS = "na";
						CII_RIGID_TBLs.Last().Set_RBData_Per_EL_NAME(elname, C2_TYPE_RP);
						CII_EL_TBLs.Last().EL_REF_RBL = Math.Pow(Math.Pow(shift, 2) + Math.Pow(diry, 2) + Math.Pow(dirz, 2), 0.5);
						CII_RIGID_TBLs.Last().RIGI_UNIT_WEIGHT = funits;
					}
					else
					{
						CII_EL_TBLs.Last().EL_RBAUX = 0;
					}
					if (isBEND_FIL)
					{
						bendcnt++;
						CII_EL_TBLs.Last().EL_BENDAUX = bendcnt;

						CII_BEND_TBLs.Add(new CII_BEND_TBL());
						CII_BEND_TBLs.Last().BEND_TYPE = type;
						CII_BEND_TBLs.Last().BEND_NODE1 = n1;
						CII_BEND_TBLs.Last().BEND_ANG1 = deg1;
						CII_BEND_TBLs.Last().BEND_NODE2 = n2;
						CII_BEND_TBLs.Last().BEND_ANG2 = deg2;
						CII_BEND_TBLs.Last().BEND_NODE3 = n3;
						CII_BEND_TBLs.Last().BEND_ANG3 = deg3;
						CII_BEND_TBLs.Last().BEND_REF_NODE = tO_NODE;

						CII_BEND_TBLs.Last().BEND_ID = bendcnt;
						CII_BEND_TBLs.Last().BEND_R = radie;
						CII_BEND_TBLs.Last().BEND_DEG = bdang;
					}
					else
					{
						CII_EL_TBLs.Last().EL_BENDAUX = 0;
					}
					if (isINTERS_FIL) CII_EL_TBLs.Last().EL_INTERSAUX = intercnt;
					else CII_EL_TBLs.Last().EL_INTERSAUX = 0;
					if (isRESU_FIL) CII_EL_TBLs.Last().EL_RESAUX = resucnt;
					else CII_EL_TBLs.Last().EL_RESAUX = 0;
					if (isDISP_FIL) CII_EL_TBLs.Last().EL_DISAUX = dispcnt;
					else CII_EL_TBLs.Last().EL_DISAUX = 0;
					if (isFLAN_FIL) CII_EL_TBLs.Last().EL_FLGAUX = flgcnt;
					else CII_EL_TBLs.Last().EL_FLGAUX = 0;
					if (isEQNOZ_FIL) CII_EL_TBLs.Last().EL_EQNLAUX = eqnoz_cnt;
					else CII_EL_TBLs.Last().EL_EQNLAUX = 0;
					if (isAllowStress_FIL) CII_EL_TBLs.Last().EL_ALLOWAUX = allocnt;
					else CII_EL_TBLs.Last().EL_ALLOWAUX = 0;
					if (isWind_FIL) CII_EL_TBLs.Last().EL_WINAUX = wincnt;
					else CII_EL_TBLs.Last().EL_WINAUX = 0;
					if (isUNIF_FIL) CII_EL_TBLs.Last().EL_UNIAUX = unicnt;
					else CII_EL_TBLs.Last().EL_UNIAUX = 0;
					if (isNodal_FIL) CII_EL_TBLs.Last().EL_NOZZAUX = nozzcnt;
					else CII_EL_TBLs.Last().EL_NOZZAUX = 0;
					if (isEXP_FIL)
					{
						extcnt++;
						CII_EL_TBLs.Last().EL_EJAUX = extcnt;

						CII_EXPJT_TBLs.Add(new CII_EXPJT_TBL());
						CII_EXPJT_TBLs.Last().EXPJ_ID = extcnt;
						CII_EXPJT_TBLs.Last().EXPJ_AX_STIFF = axial;
						CII_EXPJT_TBLs.Last().EXPJ_TRANS_STIFF = ltstiff;
						CII_EXPJT_TBLs.Last().EXPJ_BEND_STIFF = bendstiff;
						CII_EXPJT_TBLs.Last().EXPJ_TOR_STIFF = torstiff;
						CII_EXPJT_TBLs.Last().EXPJ_EFF_DIA = effdia;
					}
				}
				#endregion
				#endregion

				#region <NODE NUMBER ~ NODE NAME APPLY FOR AUXILARY DATA>
				_ReturnRange(132, ref lf, ref ls); // NODE NUMBER ~ NODE NAME

				li = lf - 1;

				string sFROM = "";
				string sTO = "";
				// dumcnt restarts so that node-name rows are numbered from 1.
				dumcnt = 0;
				do
				{
					li++;
					// On lines with "From=" and "To=", the first two space-separated tokens are
					// the node numbers, and the names are taken between the markers and
					// uppercased.
					if (textlines[li].InStr("From=") > 0 && textlines[li].InStr("To=") > 0)
					{
						vv = textlines[li].Split2(" ");
						fROM_NODE = vv[0].ToInt32();
						tO_NODE = vv[1].ToInt32();
						sFROM = textlines[li].EXTBETWEEN("From=", "To=").Trim().ToUpper();
						sTO = textlines[li].EXTBETWEEN("To=", "\r").Trim().ToUpper();
						// Rows are numbered densely by dumcnt, and the first element with the same
						// From/To gets that number as EL_NNAMEAUX.
						if (sFROM != "" || sTO != "")  // if given name is missing not to add
						{
							dumcnt++;
							CII_NODENAME_TBLs.Add(new CII_NODENAME_TBL { NNAM_ID = dumcnt, NNAM_NODE_FROM = fROM_NODE, NNAM_NODE_TO = tO_NODE, NNAM_FROM = sFROM, NNAM_TO = sTO });
							var temp_CII_EL = CII_EL_TBLs.FirstOrDefault(r => r.EL_FROM == fROM_NODE && r.EL_TO == tO_NODE);
							if (temp_CII_EL != null) temp_CII_EL.EL_NNAMEAUX = dumcnt;
						}
					}
				}
				while (li < ls);
                #endregion

                #region <assign NODENAME REF. NODENAME ID>
                // The reference node-name table is built only when names were found, and it also
                // receives the restraint rows.
                if (CII_NODENAME_TBLs.Count > 0)
				{
					REF_NODENAME_TBL.TableFill_from_REF_NODENAME_TBLs(CII_NODENAME_TBLs, REF_NODENAME_TBLs, CII_REST_TBLs);
				}
				#endregion

				#region <Supplement the case missing reducer diameter data> for English Units with Diam.
				// This fallback runs only when no element was linked to a reducer in the echo
				// pass.
				if (CII_EL_TBLs.Where(q => q.EL_REDAUX > 0).Count() == 0)
				{
					_ReturnRange(161, ref lf, ref ls); // Output Echo => free format reducer similar to user defined alone so far..
					li = lf - 1; dumcnt = 0;
					do
					{
						li++;
						// k is the position of "Diam2= " on the line, 0 when absent.
						k = textlines[li].InStr("Diam2= ");
						if (k != 0)
						{
							dumcnt++;
							// The text before the marker is padded to a fixed width of 36: (37 −
							// k) spaces plus k − 1 characters, so k = 30 gives 7 spaces and 29
							// characters. The nodes are then read from the first six characters
							// and from Mid(18, 6); a marker beyond position 37 makes the count
							// negative and the string constructor throws.
							bltxt = new string(' ', 37 - k) + textlines[li].Left(k - 1);
							// If either node text is not numeric, errMsg is set and the forward
							// pass stops, which leads to the backward pass below.
							if (!bltxt.Left(6).IsNumeric() || !bltxt.Mid(18, 6).IsNumeric())
							{
								errMsg = "Unexpected error occured during reading reducer data."; break;
							}
							fROM_NODE = bltxt.Left(6).ToInt32();
							tO_NODE = bltxt.Mid(18, 6).ToInt32();
							diam2 = textlines[li].EXTAFTER("Diam2= ").ToDouble();
							bltxt = textlines[li].EXTAFTER("Wall2= ");
							if (bltxt != "") wall2 = bltxt.ToDouble();
							else wall2 = 0;

							// Only the first element with the same From and To is linked.
							var temp_CII_EL = CII_EL_TBLs.Where(r => r.EL_FROM == fROM_NODE && r.EL_TO == tO_NODE).FirstOrDefault();
							if (temp_CII_EL != null)
							{
								// The element's EL_REDAUX is dumcnt, the count of Diam2 lines seen
								// so far, whether or not earlier ones matched an element.
								temp_CII_EL.EL_REDAUX = dumcnt;
								CII_REDU_TBLs.Add(new CII_REDU_TBL());
								CII_REDU_TBLs.Last().REDU_ID = dumcnt;
								CII_REDU_TBLs.Last().REDU_REF_DIA1 = temp_CII_EL.EL_OD;
								CII_REDU_TBLs.Last().REDU_DIA2 = (diam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
								CII_REDU_TBLs.Last().REDU_THK2 = wall2;

								CII_REDU_TBLs.Last().REDU_REF_DIA1 = temp_CII_EL.EL_OD;
								CII_REDU_TBLs.Last().REDU_REF_THK1 = temp_CII_EL.EL_THK;
								CII_REDU_TBLs.Last().REDU_REF_FROM = temp_CII_EL.EL_FROM;
								CII_REDU_TBLs.Last().REDU_REF_TO = temp_CII_EL.EL_TO;
							}
						}
					}
					while (li < ls);

					// Any non-empty errMsg leads here, including a temperature message left by the
					// echo pass.
					if (errMsg != "")
					{
						_ReturnRange(161, ref lf, ref ls); // Output Echo => free format reducer similar to user defined alone so far..
						// li starts at ls + 1 and is decremented first, so the scan runs from ls
						// back towards lf.
						li = ls + 1; dumcnt = 0;
						do
						{
							li--;
							k = textlines[li].InStr("Diam2= ");
							if (k != 0) 
							{
								diam2 = textlines[li].EXTAFTER("Diam2= ").ToDouble();
								bltxt = textlines[li].EXTAFTER("Wall2= ");
								if (bltxt != "") wall2 = bltxt.ToDouble();
								else wall2 = 0;

								fROM_NODE = 0;
								tO_NODE = 0;
								// From each Diam2 line the scan walks back to the nearest line
								// whose first 11 characters and whose 10 characters at Mid(39, 10)
								// are both numeric; these are taken as the From and To nodes.
								do
								{
									li--;
									var i = textlines[li].InStr(" ");
									// Each examined line is rewritten in the caller's list: spaces
									// are prepended so the first space moves to position 12 as
									// InStr counts it. For example, "100  …" with its space at 4
									// gets 8 spaces; a first space past 12 makes the count
									// negative and throws.
									textlines[li] = new string(' ', 12 - i) + textlines[li];
									var tempbltxt1 = textlines[li].Left(11).Trim();
									var tempbltxt2 = textlines[li].Mid(39, 10).Trim();
									if (tempbltxt1.IsNumeric() && tempbltxt2.IsNumeric())
									{
										dumcnt++;
										fROM_NODE = tempbltxt1.ToInt32();
										tO_NODE = tempbltxt2.ToInt32();
										var temp_CII_EL = CII_EL_TBLs.Where(r => r.EL_FROM == fROM_NODE && r.EL_TO == tO_NODE).FirstOrDefault();
										if (temp_CII_EL != null)
										{
											temp_CII_EL.EL_REDAUX = dumcnt;
											CII_REDU_TBLs.Add(new CII_REDU_TBL());
											CII_REDU_TBLs.Last().REDU_ID = dumcnt;
											CII_REDU_TBLs.Last().REDU_REF_DIA1 = temp_CII_EL.EL_OD;
											CII_REDU_TBLs.Last().REDU_DIA2 = (diam2 * INPUT_UNITS_TBL.LENGTH_CONVF / INPUT_UNITS_TBL.DIAMETER_CONVF).Round(4);
											CII_REDU_TBLs.Last().REDU_THK2 = wall2;
											CII_REDU_TBLs.Last().REDU_REF_DIA1 = temp_CII_EL.EL_OD;
											CII_REDU_TBLs.Last().REDU_REF_THK1 = temp_CII_EL.EL_THK;
											CII_REDU_TBLs.Last().REDU_REF_FROM = temp_CII_EL.EL_FROM;
											CII_REDU_TBLs.Last().REDU_REF_TO = temp_CII_EL.EL_TO;
										}
									}
								}
								while (fROM_NODE == 0 && tO_NODE == 0 && li > lf);
							}
						}
						while (li > lf);

						// If the backward pass finds nothing, the method returns here with errMsg
						// set and skips every later step; otherwise the message is cleared.
						if (dumcnt == 0) return;
						else errMsg = "";
					}
				}
				#endregion

				// Unit vectors are each delta divided by the element length, rounded to 3
				// decimals; DX 300, DY 0, DZ 400 gives 0.6, 0, 0.8. The rigid-group step below
				// depends on these values.
				foreach (CII_EL_TBL el in CII_EL_TBLs)
				{
					double tempo = MyFunctions.Len(el.EL_DX, el.EL_DY, el.EL_DZ);
					el.EL_REF_VX = (el.EL_DX / tempo).Round(3); el.EL_REF_VY = (el.EL_DY / tempo).Round(3);el.EL_REF_VZ = (el.EL_DZ / tempo).Round(3);
				}

				#region <dummy element filling>
				// Elements labelled "_DUM-DUM" borrow the line number and area of the first
				// non-dummy element that shares any end node.
				foreach (CII_EL_TBL r1 in CII_EL_TBLs.Where(r => r.EL_REF_LINENO == "_DUM-DUM").ToList())
				{
					var temp_CII_EL = CII_EL_TBLs.Where(r => r.EL_ID != r1.EL_ID && r.EL_REF_LINENO != "_DUM-DUM" && 
					(r.EL_FROM == r1.EL_FROM || r.EL_FROM == r1.EL_TO || r.EL_TO == r1.EL_FROM || r.EL_TO == r1.EL_TO)).FirstOrDefault();
					if (temp_CII_EL != null)
					{
						r1.EL_REF_LINENO = temp_CII_EL.EL_REF_LINENO; r1.EL_REF_AREA = temp_CII_EL.EL_REF_AREA;
					}
					else // search in BEND table.. since no info on richer node notation like 100 100A 50 in simple restraint table
					{
						// Without such a neighbour, bends listing the dummy's From node among
						// their three nodes are joined to their elements through BEND_ID =
						// EL_BENDAUX, and the first match supplies the values.
						var temp_CII_BEND = CII_BEND_TBLs.Where(r => r.BEND_NODE1 == r1.EL_FROM || r.BEND_NODE2 == r1.EL_FROM || r.BEND_NODE3 == r1.EL_FROM);
						var temp_CII_BEND_Up = from bd in temp_CII_BEND
											   join r2 in CII_EL_TBLs on bd.BEND_ID equals r2.EL_BENDAUX
											   select new { r2.EL_REF_LINENO, r2.EL_REF_AREA };
						if (temp_CII_BEND_Up.FirstOrDefault() != null)
						{
							r1.EL_REF_LINENO = temp_CII_BEND_Up.FirstOrDefault().EL_REF_LINENO; 
							r1.EL_REF_AREA = temp_CII_BEND_Up.FirstOrDefault().EL_REF_AREA;
						}
					}
				}
				#endregion

				#region <determining anchored CNODE=0 or connected CNODE!=0>
				#region <Define Node CNODE and Anchored on Support Table>
				// Each distinct (node, connected node) pair with CNODE > 0 becomes one row.
				// ISANCHOR is true when any restraint of that pair has type 1, and the left join
				// keeps pairs without such a restraint.
				CNODE_TBLs.Clear();

				var Allconstrainednode = (from r in CII_REST_TBLs.Where(q => q.REST_CNODE > 0).Select(q => new { q.REST_NODE, q.REST_CNODE }).Distinct()
						 join r1 in CII_REST_TBLs.Where(q => q.REST_CNODE > 0 && q.REST_TYPE == 1).Select(q => new { q.REST_NODE, q.REST_CNODE }).Distinct()
						 on new { r.REST_NODE, r.REST_CNODE } equals new { r1.REST_NODE, r1.REST_CNODE } into t
						 from r2 in t.DefaultIfEmpty()
						 select new { REST_NODE = r.REST_NODE, REST_CNODE = r.REST_CNODE, IsAnchor = r2 != null });

				foreach (var cn in Allconstrainednode)
				{
					CNODE_TBLs.Add(new CNODE_TBL { NODE = cn.REST_NODE, CNODE = cn.REST_CNODE, ISANCHOR = cn.IsAnchor });
				}
				#endregion

				#region <Element Reference ID Map : its index of parental element>
				foreach (CII_EL_TBL r1 in CII_EL_TBLs)
				{
					// Every element starts with a parent index of -1.
					r1.EL_REF_FID = -1;
				}
				#endregion

				#region <initializing all elements in element coordinate> (since hard to define key to bound)
				foreach (CII_COOR_TBL r1 in CII_COOR_TBLs)
				{
					// Coordinate rows likewise start with a parent index of -1.
					r1.COOR_FID = -1;
				}
				#endregion
				#endregion

				#region <data uplevel before RG-TB removal>
				// Rigids with a tag on near-vertical elements (|VY| > 0.99) are paired with other
				// rigids of the same tag on horizontal elements (|VY| < 0.01) that share an end
				// node. The horizontal partners lose their tag, so a vertical and a horizontal
				// rigid with the same tag meeting at one node keep it only on the vertical one.
				var rigidGroup = (from r1 in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "")
								  join r2 in CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VY) > 0.99) on r1.RIGI_ID equals r2.EL_RBAUX
								  join r3 in CII_RIGID_TBLs.Where(r => r.RIGI_ENG_TAGNO != "") on r1.RIGI_ENG_TAGNO equals r3.RIGI_ENG_TAGNO
								  join r4 in CII_EL_TBLs.Where(r => Math.Abs(r.EL_REF_VY) < 0.01) on r3.RIGI_ID equals r4.EL_RBAUX
								  where r4.EL_ID != r2.EL_ID &&
								  (r4.EL_FROM == r2.EL_TO | r4.EL_TO == r2.EL_FROM | r4.EL_FROM == r2.EL_FROM | r4.EL_TO == r2.EL_TO)
								  select r3);

				// ToList materializes the matches first, because the query filters on
				// RIGI_ENG_TAGNO and clearing tags during lazy enumeration would change which rows
				// match.
				foreach (var rr in rigidGroup.ToList())
				{
					rr.RIGI_ENG_TAGNO = "";
				}
				#endregion

				#region <support direction update for RESTRAINT>
				// Restraint directions are updated only after all restraint rows and node names
				// exist.
				CII_REST_TBL.Update_Support_Dir_For_SReport(CII_REST_TBLs);
                #endregion

                #region <update element's physical & Weight property>
                // Element properties are updated last, after the links, unit vectors and line
                // numbers are set.
                CII_EL_TBL.Upgrade_CII_EL_TBLforEffectiveNumbers(CII_EL_TBLs);
                #endregion
            }
        }
	}
}
