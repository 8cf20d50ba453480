/*
 * Holds a sketch file path and derives upper-cased names from it: the bare file name, and the name
 * left once GetOriginalISOName is applied and the extension is removed.
 */
using System;
using RalleTro;
using RalleTro.Extensions;
using System.IO;
using System.Windows;

namespace S_Gen
{
	public class StressSketch
	{
		public string Sketch_Path;

		public string SketchNameCurrent
		{
			get
			{
				// A null or empty path yields an empty name.
				if (!string.IsNullOrEmpty(Sketch_Path))
				{
					string text = Path.GetFileName(Sketch_Path).ToUpper();
					return text;
				}
				return "";
			}
		}

		public string SketchNameWithoutPrefix
		{
			get
			{
				string sketchNameCurrent = SketchNameCurrent;
				string text = Path.GetFileNameWithoutExtension(sketchNameCurrent.GetOriginalISOName()).ToUpper();
				return text;
			}
		}
	}
}
