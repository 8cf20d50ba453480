/*
 * Fills report tables held by SReport from its element, rest and bend rows and from text output
 * lines. The first method groups element rows by reference line number and walks their
 * connectivity outward from the lowest element id. Line numbers with elements it cannot reach go
 * into the caller's list. It then gives each distinct area and line pair a file id and writes that
 * id back onto the element rows. The other two methods scan a line range obtained from
 * _ReturnRange and copy labelled values into the hanger-option and execution-option rows.
 */
#region Using directives

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalleTro.Extensions;

#endregion

namespace RalleTro.Tools
{
	public partial class SReport
	{
		/// <summary>
		/// Appends to lineNos without clearing it, so the caller's existing entries are kept;
		/// REF_FILES_TBLs is rebuilt from scratch.
		/// </summary>
		public void TableFill_REF_FILES_TBL_PER_LINE_ID(ref List<string> lineNos)
		{
			// Clearing here keeps the rebuilt table in step with fileid, which restarts at 0 on
			// every call.
			REF_FILES_TBLs.Clear();
			int fileid = -1;
			string[] chunks = new string[2] { "_", "_" };
			string firstChunk = "_";
			string secondChunk = "_";
			foreach (var line in this.CII_EL_TBLs.Select(r => r.EL_REF_LINENO).Distinct())
			{
				List<int> EL_IDs = new List<int>();
				List<int> idsFound = new List<int>();
				List<int> iter_ids = new List<int>();
				int id = 0;
				List<int> iter_nodes = new List<int>();
				// Every distinct line number comes from at least one row, so the list is never
				// empty and First always has a value.
				EL_IDs = this.CII_EL_TBLs.Where(r => r.EL_REF_LINENO == line).OrderBy(r => r.EL_ID).Select(r => r.EL_ID).ToList();
				id = EL_IDs.First();
				EL_IDs.Remove(id);
				idsFound.Add(id);
				// Both end nodes of the lowest-numbered element seed the set of reached nodes.
				iter_nodes = this.CII_EL_TBLs.Where(r => r.EL_ID == id).Select(r => r.EL_FROM).Union(this.CII_EL_TBLs.Where(r => r.EL_ID == id).Select(r => r.EL_TO)).ToList();
				bool goAnother = false;
				do
				{
					goAnother = false;
					// Each pass collects every remaining element that touches any reached node.
					// For example, with elements 10 (nodes 10 to 20), 20 (20 to 30) and 30 (40 to
					// 50), starting at 10 reaches 20 on the first pass and nothing on the second,
					// so 30 stays unless a rest or bend link reaches node 40 or 50.
					iter_ids = this.CII_EL_TBLs.Where(r => EL_IDs.Contains(r.EL_ID) && (iter_nodes.Contains(r.EL_FROM) || iter_nodes.Contains(r.EL_TO))).Select(r => r.EL_ID).ToList();
					if (iter_ids.Count > 0)
					{
						goAnother = true;
						EL_IDs.RemoveAll(r => iter_ids.Contains(r));
						idsFound.AddRange(iter_ids);
						// Nodes can be added more than once; that only matters to Contains checks,
						// which duplicates do not change.
						iter_nodes.AddRange(this.CII_EL_TBLs.Where(r => iter_ids.Contains(r.EL_ID)).Select(r => r.EL_FROM).Union(this.CII_EL_TBLs.Where(r => iter_ids.Contains(r.EL_ID)).Select(r => r.EL_TO)).ToList());
					}

					if (!goAnother && EL_IDs.Count > 0)
					{
						// Runs only when plain adjacency found nothing new. A rest row on a
						// reached node with a positive connected node not yet reached adds that
						// connected node. The not-yet-reached test means each such pass adds a new
						// node, so this step cannot repeat forever.
						List<int> nodeList = this.CII_REST_TBLs.Where(r => r.REST_CNODE > 0 && !iter_nodes.Contains(r.REST_CNODE) && iter_nodes.Contains(r.REST_NODE)).Select(r => r.REST_CNODE).ToList();
						if (nodeList.Count > 0)
						{
							goAnother = true;
							iter_nodes.AddRange(nodeList);
						}
					}
					if (!goAnother && EL_IDs.Count > 0)
					{
						// Last fallback: each remaining element that starts at a bend node is
						// paired with every bend row listing that node as any of its three nodes.
						var nodes_or_ref_list = from qr in (from r1 in this.CII_EL_TBLs
															where EL_IDs.Contains(r1.EL_ID) && this.BendNodes.Contains(r1.EL_FROM)
															from r2 in this.CII_BEND_TBLs
															select new { r1, r2 })
												where (qr.r1.EL_FROM == qr.r2.BEND_NODE1 || qr.r1.EL_FROM == qr.r2.BEND_NODE2 || qr.r1.EL_FROM == qr.r2.BEND_NODE3)
												select new { qr.r1.EL_ID, qr.r1.EL_TO, qr.r2.BEND_REF_NODE };
						foreach (var qr in nodes_or_ref_list)
						{
							// If the bend's reference node is already reached, the element counts
							// as connected and its far end becomes a reached node.
							if (iter_nodes.Contains(qr.BEND_REF_NODE))
							{
								goAnother = true;
								iter_nodes.Add(qr.EL_TO);
								EL_IDs.Remove(qr.EL_ID);
								idsFound.Add(qr.EL_ID);
							}
						}
					}
				} while (goAnother);
				// Any elements still unvisited mean the line is not one connected run, so its line
				// number is reported.
				if (EL_IDs.Count > 0)
					lineNos.Add(line);
			}

			// Pairs are distinct on both fields, so one line number appearing in two areas gets
			// two file ids.
			var areaLineNos = (from qr in this.CII_EL_TBLs select new { qr.EL_REF_AREA, qr.EL_REF_LINENO }).Distinct();
			foreach (var areaLine in areaLineNos)
			{
				fileid++;
				chunks = areaLine.EL_REF_LINENO.Split2("-");
				// Only a split into exactly two parts fills FLUID and SERIAL; any other count
				// gives "_" for both.
				if (chunks.Length == 2)
				{
					firstChunk = chunks[0];
					secondChunk = chunks[1];
				}
				else
				{
					firstChunk = "_";
					secondChunk = "_";
				}
				REF_FILES_TBLs.Add(new REF_FILES_TBL()
				{
					FILE_ID = fileid,
					AREA = areaLine.EL_REF_AREA,
					FLUID = firstChunk,
					SERIAL = secondChunk,
					PIPESPEC = "_"
				});

				// Writes the new file id back onto every element row of this area and line, with
				// "_" as the pipe spec.
				foreach (var tbl in this.CII_EL_TBLs.Where(r => r.EL_REF_AREA == areaLine.EL_REF_AREA && r.EL_REF_LINENO == areaLine.EL_REF_LINENO))
				{
					tbl.EL_REF_FID = fileid;
					tbl.EL_REF_PIPESPEC = "_";
				}
			}
		}

		public void TableFill_HGR_OPTIONS_FROM_OUT(List<string> textlines, ref string errMsg)
		{
			int StartRange = 0;
			int EndRange = 0;
			// The loop treats EndRange as exclusive, reading textlines from StartRange up to
			// EndRange minus one.
			this._ReturnRange(171, ref StartRange, ref EndRange);
			for (int i = StartRange; i < EndRange; i++)
			{
				string line = textlines[i];
				// HGRO_TABLE is built as a base value plus flag offsets: 200 for cold load, 100
				// for extended range and 400 for hot load centered. A later base line overwrites
				// offsets already added, so the base must come first in the text. Base 1 with cold
				// load and extended range flags set gives 301.
				if (line.Contains("Default Hanger Table = "))
					this.CII_HGRO_TBL.HGRO_TABLE = line.EXTAFTER("Default Hanger Table = ").ToDouble().ToInt32();
				if (line.Contains("Allowed Load Variation (%) = "))
					this.CII_HGRO_TBL.HGRO_VAR = line.EXTAFTER("Allowed Load Variation (%) = ").ToDouble();
				if (line.Contains("Rigid Support Displacement = "))
					this.CII_HGRO_TBL.HGRO_RIG = line.EXTAFTER("Rigid Support Displacement = ").ToDouble();
				if (line.Contains("Maximum Allowed Travel = "))
					this.CII_HGRO_TBL.HGRO_MXTRAVEL = line.EXTAFTER("Maximum Allowed Travel = ").ToDouble();
				if (line.Contains("Short Range Spring Flag = "))
					this.CII_HGRO_TBL.HGRO_SHORT = line.EXTAFTER("Short Range Spring Flag = ").ToDouble().ToInt32();
				if (line.Contains("Default Multiple Load Case Design Option = "))
					this.CII_HGRO_TBL.HGRO_DEFMUL = line.EXTAFTER("Default Multiple Load Case Design Option = ").ToDouble().ToInt32();
				if (line.Contains("No. of Hanger Design Load Cases = "))
					this.CII_HGRO_TBL.HGRO_IDFOPER = line.EXTAFTER("No. of Hanger Design Load Cases = ").ToDouble().ToInt32();
				// The extra test is needed because "Actual Cold Load Flag = " also contains "Cold
				// Load Flag = ".
				if (line.Contains("Cold Load Flag = ") && !line.Contains("Actual Cold Load Flag = "))
				{
					this.CII_HGRO_TBL.HGRO_IACTCLD = line.EXTAFTER("Cold Load Flag = ").ToDouble().ToInt32();
					if (this.CII_HGRO_TBL.HGRO_IACTCLD == 1)
						this.CII_HGRO_TBL.HGRO_TABLE = this.CII_HGRO_TBL.HGRO_TABLE + 200;
				}
				if (line.Contains("Actual Cold Load Flag = "))
					this.CII_HGRO_TBL.HGRO_IACTUAL = line.EXTAFTER("Actual Cold Load Flag = ").ToDouble().ToInt32();
				if (line.Contains("Extended Range Flag = "))
				{
					if (line.EXTAFTER("Extended Range Flag = ").ToDouble().ToInt32() == 1)
						this.CII_HGRO_TBL.HGRO_TABLE = this.CII_HGRO_TBL.HGRO_TABLE + 100;
				}
				if (line.Contains("Hot Load Centered Flag = "))
				{
					if (line.EXTAFTER("Hot Load Centered Flag = ").ToDouble().ToInt32() == 1)
						this.CII_HGRO_TBL.HGRO_TABLE = this.CII_HGRO_TBL.HGRO_TABLE + 400;
				}
			}
		}

		public void TableFill_CII_EXEC_FROM_OUT(List<string> textlines, ref string errMsg)
		{
			int StartRange = 0;
			int EndRange = 0;
			// Section 19 bounds the execution-option lines. Labels are matched at line start with
			// their padded dots, and each line sets at most one field.
			this._ReturnRange(19, ref StartRange, ref EndRange);
			for (int i = StartRange; i < EndRange; i++)
			{
				string line = textlines[i];
				if (line.StartsWith("Rigid/ExpJt Print Flag ..... "))
					this.CII_EXEC_TBL.EXEC_PRINT_RB = line.EXTAFTER("Rigid/ExpJt Print Flag ..... ").ToDouble().ToInt32();
				else if (line.StartsWith("Bourdon Option ............. "))
					this.CII_EXEC_TBL.EXEC_BOURDON = line.EXTAFTER("Bourdon Option ............. ").ToDouble().ToInt32();
				else if (line.StartsWith("Loop Closure Flag .......... "))
					this.CII_EXEC_TBL.EXEC_LOOP = line.EXTAFTER("Loop Closure Flag .......... ").ToDouble().ToInt32();
				else if (line.StartsWith("Thermal Bowing Delta Temp .. "))
					this.CII_EXEC_TBL.EXEC_BOWING = line.EXTAFTER("Thermal Bowing Delta Temp .. ").ToDouble();
				else if (line.StartsWith("Liberal Allowable Flag ..... "))
					this.CII_EXEC_TBL.EXEC_LIBERAL = line.EXTAFTER("Liberal Allowable Flag ..... ").ToDouble().ToInt32();
				else if (line.StartsWith("Uniform Load Option ........ "))
					this.CII_EXEC_TBL.EXEC_UNIFORM = line.EXTAFTER("Uniform Load Option ........ ").ToDouble().ToInt32();
				else if (line.StartsWith("Ambient Temperature ........ "))
					this.CII_EXEC_TBL.EXEC_AMB = line.EXTAFTER("Ambient Temperature ........ ").ToDouble();
				else if (line.StartsWith("Plastic (FRP) Alpha ........ "))
					this.CII_EXEC_TBL.EXEC_FRP_EX = line.EXTAFTER("Plastic (FRP) Alpha ........ ").ToDouble();
				else if (line.StartsWith("Eqn Optimizer .............. "))
					this.CII_EXEC_TBL.EXEC_OPTIMIZER = line.EXTAFTER("Eqn Optimizer .............. ").ToDouble().ToInt32();
				else if (line.StartsWith("Node Selection ............. "))
					this.CII_EXEC_TBL.EXEC_NEXT_NODE = line.EXTAFTER("Node Selection ............. ").ToDouble().ToInt32();
				else if (line.StartsWith("Eqn Ordering ............... "))
					this.CII_EXEC_TBL.EXEC_FINAL_ORD = line.EXTAFTER("Eqn Ordering ............... ").ToDouble().ToInt32();
				else if (line.StartsWith("Collins .................... "))
					this.CII_EXEC_TBL.EXEC_COLLI_ORD = line.EXTAFTER("Collins .................... ").ToDouble().ToInt32();
				else if (line.StartsWith("Degree Determination ....... "))
					this.CII_EXEC_TBL.EXEC_DEG_DETER = line.EXTAFTER("Degree Determination ....... ").ToDouble().ToInt32();
				else if (line.StartsWith("User Eqn Control ........... "))
					this.CII_EXEC_TBL.EXEC_USER_CONT = line.EXTAFTER("User Eqn Control ........... ").ToDouble().ToInt32();
				else if (line.StartsWith("Plastic (FRP) GMOD/EMODa ... "))
					this.CII_EXEC_TBL.EXEC_FRP_SH = line.EXTAFTER("Plastic (FRP) GMOD/EMODa ... ").ToDouble();
				else if (line.StartsWith("Plastic (FRP) Laminate Type. "))
					this.CII_EXEC_TBL.EXEC_FRP_LAMI = line.EXTAFTER("Plastic (FRP) Laminate Type. ").ToDouble().ToInt32();
				else if (line.StartsWith("North Direction ............ "))
				{
					// Only "-X" (0) and "-Z" (3) are mapped; any other value leaves EXEC_NORTH as
					// it was.
					string qq = line.EXTAFTER("North Direction ............ ");
					if (qq == "-X")
						this.CII_EXEC_TBL.EXEC_NORTH = 0;
					else if (qq == "-Z")
						this.CII_EXEC_TBL.EXEC_NORTH = 3;
				}
			}
		}
	}
}
