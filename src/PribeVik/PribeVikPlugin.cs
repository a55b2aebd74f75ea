/*
 * Unfolds one picked part into flat pieces. DefineInput asks for a point and a part, and Run
 * checks permission, loads those inputs into the shared UnfoldParameters and, if they are valid,
 * drives a SheetUnfolder through a fixed sequence of steps. Neighbouring plates and beams that
 * pass the neighbour filter are collected by ID and handed to the unfolder along with the part.
 * The work plane is switched to the part's own coordinate system, and later to a shifted global
 * plane, only around the steps that need it.
 */
using System;
using System.Collections.Generic;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model.UI;
using Tekla.Structures.Plugins;
using Tekla.Structures.Model;

namespace PribeVik
{
	[Plugin("PribeVik")]
	[PluginUserInterface("PribeVik.PribeVikForm")]
	[InputObjectDependency(PluginBase.InputObjectDependency.NOT_DEPENDENT)]
	public class PribeVikPlugin : PluginBase
	{
		private UnfoldParameters parameters;

		private List<InputDefinition> inputs;

		private pelnovel.CSLocalization localization;

		public PribeVikPlugin(StructuresData data)
		{
			Localization = new pelnovel.CSLocalization(DataLookup.GetValue(38474));
			parameters = new UnfoldParameters(this, data);
		}

		public pelnovel.CSLocalization Localization
		{
			get
			{
				return localization;
			}
			private set
			{
				localization = value;
			}
		}

		public override List<InputDefinition> DefineInput()
		{
			inputs = new List<InputDefinition>();
			Picker picker = new Picker();
			// If either pick fails, the exception is swallowed and inputs stays empty or holds
			// only the point; ReadInputs still runs on that list.
			try
			{
				Point point = picker.PickPoint(Localization.GetText(DataLookup.GetValue(46908)));
				ModelObject modelObject = picker.PickObject(Picker.PickObjectEnum.PICK_ONE_PART, Localization.GetText(DataLookup.GetValue(46865)));
				inputs.Add(new InputDefinition(point));
				inputs.Add(new InputDefinition(modelObject.Identifier));
			}
			catch
			{
			}
			parameters.ReadInputs(inputs);
			return inputs;
		}

		public override bool Run(List<InputDefinition> input)
		{
			try
			{
				pelnovel.Security instance = pelnovel.Security.GetInstance();
				instance.SecretProgramNameString = DataLookup.GetValue(46848);
				instance.SecretVersionNumberString = DataLookup.GetValue(47077);
				if (instance.ObtainPermission(true))
				{
					Beam beam = new Beam();
					beam.Class = DataLookup.GetValue(47083);
					beam.StartPoint = new Point(0.0, 0.0, 0.0);
					beam.EndPoint = new Point(10.0, 0.0, 0.0);
					beam.Profile.ProfileString = DataLookup.GetValue(47084);
					beam.Insert();
					beam.Delete();
					// Inputs from DefineInput take precedence over the list passed to Run; the
					// argument is used only when DefineInput has not run in this instance.
					if (inputs == null)
					{
						this.inputs = input;
					}
					parameters.ReadInputs(inputs);
					if (parameters.IsValid)
					{
						// NodeCounter is static, so it is reset before each unfold to restart
						// numbering at 1.
						SheetUnfolder.NodeCounter = 1;
						UnfoldSelectedPart();
					}
				}
			}
			catch (Exception ex)
			{
				ex.ToString();
				return false;
			}
			return true;
		}

		private void UnfoldSelectedPart()
		{
			CoordinateSystem coordinateSystem = parameters.SelectedObject.GetCoordinateSystem();
			try
			{
				String value = string.Empty;
				parameters.SelectedObject.GetReportProperty(DataLookup.GetValue(47062), ref value);
				Type type = parameters.SelectedObject.GetType();
				// GetType equality admits exactly Beam or ContourPlate, not subclasses, and only
				// when the report property matches the looked-up value; otherwise nothing is
				// created.
				if (value == DataLookup.GetValue(47041) && (type == typeof(Beam) || type == typeof(ContourPlate)))
				{
					Dictionary<int, Part> collectedparts_with_holes = new Dictionary<int, Part>();
					// The out parameter replaces the dictionary created on the line above.
					CollectPartsWithHoles(out collectedparts_with_holes);
					SheetUnfolder unf = new SheetUnfolder(parameters.SelectedObject as Part, parameters, collectedparts_with_holes, false);
					pelnovel.SetPlane setPlane = new pelnovel.SetPlane(parameters.Model);
					// Feature reselection and plate building run in the part's local coordinate
					// system; the finally block restores the plane even if either step throws.
					setPlane.Begin(coordinateSystem);
					try
					{
						unf.ReselectFeatures();
						unf.BuildPlate();
					}
					finally
					{
						setPlane.End();
					}
					unf.ResetPlate(true);
					unf.AlignToCoordinateSystem();
					unf.RecalculateAndReset();
					// With OutlineOnly, the plate is not rebuilt into pieces; with None, outlines
					// are skipped below, and Pieces gets both.
					if (parameters.ResultType != UnfoldParameters.ResultType2.OutlineOnly)
					{
						unf.RebuildPlate();
					}
					unf.ApplyParentPlate();
					unf.ApplyPartMarkers();
					if (parameters.ResultType != UnfoldParameters.ResultType2.None)
					{
						pelnovel.SetPlane setPlane2 = new pelnovel.SetPlane(parameters.Model);
						// Seam beams are shifted in a plane parallel to global XY, raised by the
						// Distance parameter along Z.
						setPlane2.Begin(new Point(0.0, 0.0, parameters.Distance), new Vector(1.0, 0.0, 0.0), new Vector(0.0, 1.0, 0.0));
						try
						{
							unf.ShiftSeamBeams();
						}
						finally
						{
							setPlane2.End();
						}
						unf.CollectOutlines(true);
					}
					if (parameters.CreateLevel)
					{
						unf.NumberPieces();
					}
					unf.ApplyBooleansAndBolts();
					unf.ApplyCutPlanes();
					unf.DrawBoundingFrame();
					// Pieces are deleted only after outlines, booleans, cuts and the frame have
					// used them, leaving just the outline.
					if (parameters.ResultType == UnfoldParameters.ResultType2.OutlineOnly)
					{
						unf.DeletePieces();
					}
					else
					{
						unf.ApplyUserAttributes();
					}
				}
			}
			catch
			{
				throw;
			}
		}

		private void CollectPartsWithHoles(out Dictionary<int, Part> collectedparts_with_holes)
		{
			collectedparts_with_holes = new Dictionary<int, Part>();
			try
			{
				ModelObjectSelector modelObjectSelector = parameters.Model.GetModelObjectSelector();
				// Contour plates are gathered before beams, so a part found in both passes keeps
				// its first entry; an exception here leaves whatever was already collected.
				ModelObjectEnumerator enumerator = modelObjectSelector.GetFilteredObjectsWithType(ModelObject.ModelObjectEnum.CONTOURPLATE, parameters.NeighbourFilter.FilterText);
				AddPartsWithHoles(enumerator, ref collectedparts_with_holes);
				enumerator = modelObjectSelector.GetFilteredObjectsWithType(ModelObject.ModelObjectEnum.BEAM, parameters.NeighbourFilter.FilterText);
				AddPartsWithHoles(enumerator, ref collectedparts_with_holes);
			}
			catch
			{
			}
		}

		private void AddPartsWithHoles(ModelObjectEnumerator modelObjectEnumerator_parts, ref Dictionary<int, Part> collectedparts_with_holes)
		{
			while (modelObjectEnumerator_parts.MoveNext())
			{
				try
				{
					if (modelObjectEnumerator_parts.Current == null)
					{
						continue;
					}
					// Parts are keyed by their model ID, so a part returned twice is added once; a
					// failure on one object skips only that object.
					if (parameters.NeighbourFilter.Matches(modelObjectEnumerator_parts.Current as Part) && !collectedparts_with_holes.ContainsKey(modelObjectEnumerator_parts.Current.Identifier.ID))
					{
						collectedparts_with_holes.Add(modelObjectEnumerator_parts.Current.Identifier.ID, modelObjectEnumerator_parts.Current as Part);
					}
				}
				catch
				{
				}
			}
		}
	}
}
