/*
 * Holds one car's owned visual and performance parts, the selected value for each kind, tuning
 * values and multipliers, and copies them to and from a BinaryWriter and a BinaryReader. Each
 * owned kind is an array of small classes whose static WriteToStream and ReadFromStream move one
 * int (rims also move a string and a second int). This class writes each array as a count, then
 * its items, then the matching selected int. Nothing here checks that a selected value fits its
 * list. No version marker is written, so adding, removing or reordering any written field breaks
 * reading data saved before the change.
 */
using UnityEngine;
using System;
using System.IO;

[Serializable]
public class Customizations
{
	public bool owned;
	/// <summary>
	/// The initializers give each owned array one slot, but that slot stays null; WriteToStream
	/// dereferences every element, so a fresh instance must be filled before it is written.
	/// </summary>
	public OwnedBodyColor[] ownedBodyColors = new OwnedBodyColor[1];
	public OwnedVinyl[] ownedVinyls = new OwnedVinyl[1];
	public OwnedRim[] ownedRims = new OwnedRim[1];
	public OwnedTire[] ownedTires = new OwnedTire[1];
	public bool isTurboAfterMarket;
	public bool isTurboDisabled;
	public OwnedEnginePerformance[] ownedEnginePerformances = new OwnedEnginePerformance[1];
	public OwnedTurboPerformance[] ownedTurboPerformances = new OwnedTurboPerformance[1];
	public OwnedFirmwarePerformance[] ownedFirmwarePerformances = new OwnedFirmwarePerformance[1];
	public OwnedAirIntakePerformance[] ownedAirIntakePerformances = new OwnedAirIntakePerformance[1];
	public OwnedExhaustPerformance[] ownedExhaustPerformances = new OwnedExhaustPerformance[1];
	public OwnedWeightRedPerformance[] ownedWeightRedPerformances = new OwnedWeightRedPerformance[1];
	public OwnedSuspHeightPerformance[] ownedSuspHeightPerformances = new OwnedSuspHeightPerformance[1];
	public OwnedShiftTimePerformance[] ownedShiftTimePerformances = new OwnedShiftTimePerformance[1];
	/// <summary>
	/// Written with the four leading flags rather than next to the body color list.
	/// </summary>
	public bool isLastSelectionBodyColor;
	/// <summary>
	/// Each selected int is written right after its own list, not in this declaration order; in the
	/// stream the vinyls also come before the body colors.
	/// </summary>
	public int selectedBodyColor;
	public int selectedVinyl;
	public int selectedRim;
	public int selectedTire;
	public int selectedEnginePerf;
	public int selectedTurboPerf;
	public int selectedFirmwarePerf;
	public int selectedAirIntakePerf;
	public int selectedExhaustPerf;
	public int selectedWeightRedPerf;
	public int selectedSuspHeightPerf;
	public int selectedShiftTimePerf;
	/// <summary>
	/// These defaults hold only for a newly constructed instance; ReadFromStream overwrites all of
	/// them from the stream.
	/// </summary>
	public float selectedFrontCamberFactor = -1;
	public float selectedRearCamberFactor = -1;
	public float selectedSteeringAngleFactor = 0.5f;
	public float selectedWeightDistrFactor = -1;
	/// <summary>
	/// In the stream the eight multipliers follow the flags in this declared order, starting with
	/// turboPressureIncrease.
	/// </summary>
	public float turboPressureIncrease;
	public float engineMultiplier;
	public float firmwareMultiplier;
	public float airIntakeMultiplier;
	public float exhaustMultiplier;
	public float weightRedMultiplier;
	public float suspHeightMultiplier;
	public float shiftTimeMultiplier;
	/// <summary>
	/// This field has no initializer, so it is null until assigned; WriteToStream reads its Length
	/// and throws on null.
	/// </summary>
	public float[] selectedGearRatios;
	public float selectedFinalRatio = -1;
	public int selectedTireTypeIndex;



	/// <summary>
	/// Layout: four flags, eight multipliers, then each owned list as count, items and selected
	/// index, then tuning values. ReadFromStream must use exactly this order.
	/// </summary>
	public static void WriteToStream(Customizations customizations, BinaryWriter writer)
	{
		// Each bool takes one byte, so the flags fill bytes 0 to 3 and the eight floats fill bytes
		// 4 to 35.
		writer.Write(customizations.owned);
		writer.Write(customizations.isTurboAfterMarket);
		writer.Write(customizations.isTurboDisabled);
		writer.Write(customizations.isLastSelectionBodyColor);

		writer.Write(customizations.turboPressureIncrease);
		writer.Write(customizations.engineMultiplier);
		writer.Write(customizations.firmwareMultiplier);
		writer.Write(customizations.airIntakeMultiplier);
		writer.Write(customizations.exhaustMultiplier);
		writer.Write(customizations.weightRedMultiplier);
		writer.Write(customizations.suspHeightMultiplier);
		writer.Write(customizations.shiftTimeMultiplier);


		// Each simple list costs 4 bytes for the count, 4 per item and 4 for the selected int; two
		// vinyls take 4+8+4 = 16 bytes.
		writer.Write(customizations.ownedVinyls.Length);
		for (int i = 0; i < customizations.ownedVinyls.Length; i++)
		{
			OwnedVinyl.WriteToStream(customizations.ownedVinyls[i], writer);
		}
		writer.Write(customizations.selectedVinyl);

		writer.Write(customizations.ownedBodyColors.Length);
		for (int i = 0; i < customizations.ownedBodyColors.Length; i++)
		{
			OwnedBodyColor.WriteToStream(customizations.ownedBodyColors[i], writer);
		}
		writer.Write(customizations.selectedBodyColor);

		// Rims are the only items of variable size (int, length-prefixed string, int), so a rim
		// whose colors string is "0" takes 4+2+4 = 10 bytes.
		writer.Write(customizations.ownedRims.Length);
		for (int i = 0; i < customizations.ownedRims.Length; i++)
		{
			OwnedRim.WriteToStream(customizations.ownedRims[i], writer);
		}
		writer.Write(customizations.selectedRim);

		writer.Write(customizations.ownedTires.Length);
		for (int i = 0; i < customizations.ownedTires.Length; i++)
		{
			OwnedTire.WriteToStream(customizations.ownedTires[i], writer);
		}
		writer.Write(customizations.selectedTire);




		// The eight performance lists follow the same count, items and selected pattern, and
		// ReadFromStream must allocate them in this same order.
		writer.Write(customizations.ownedEnginePerformances.Length);
		for (int i = 0; i < customizations.ownedEnginePerformances.Length; i++)
		{
			OwnedEnginePerformance.WriteToStream(customizations.ownedEnginePerformances[i], writer);
		}
		writer.Write(customizations.selectedEnginePerf);

		writer.Write(customizations.ownedTurboPerformances.Length);
		for (int i = 0; i < customizations.ownedTurboPerformances.Length; i++)
		{
			OwnedTurboPerformance.WriteToStream(customizations.ownedTurboPerformances[i], writer);
		}
		writer.Write(customizations.selectedTurboPerf);

		writer.Write(customizations.ownedFirmwarePerformances.Length);
		for (int i = 0; i < customizations.ownedFirmwarePerformances.Length; i++)
		{
			OwnedFirmwarePerformance.WriteToStream(customizations.ownedFirmwarePerformances[i], writer);
		}
		writer.Write(customizations.selectedFirmwarePerf);

		writer.Write(customizations.ownedAirIntakePerformances.Length);
		for (int i = 0; i < customizations.ownedAirIntakePerformances.Length; i++)
		{
			OwnedAirIntakePerformance.WriteToStream(customizations.ownedAirIntakePerformances[i], writer);
		}
		writer.Write(customizations.selectedAirIntakePerf);

		writer.Write(customizations.ownedExhaustPerformances.Length);
		for (int i = 0; i < customizations.ownedExhaustPerformances.Length; i++)
		{
			OwnedExhaustPerformance.WriteToStream(customizations.ownedExhaustPerformances[i], writer);
		}
		writer.Write(customizations.selectedExhaustPerf);

		writer.Write(customizations.ownedWeightRedPerformances.Length);
		for (int i = 0; i < customizations.ownedWeightRedPerformances.Length; i++)
		{
			OwnedWeightRedPerformance.WriteToStream(customizations.ownedWeightRedPerformances[i], writer);
		}
		writer.Write(customizations.selectedWeightRedPerf);

		writer.Write(customizations.ownedSuspHeightPerformances.Length);
		for (int i = 0; i < customizations.ownedSuspHeightPerformances.Length; i++)
		{
			OwnedSuspHeightPerformance.WriteToStream(customizations.ownedSuspHeightPerformances[i], writer);
		}
		writer.Write(customizations.selectedSuspHeightPerf);

		writer.Write(customizations.ownedShiftTimePerformances.Length);
		for (int i = 0; i < customizations.ownedShiftTimePerformances.Length; i++)
		{
			OwnedShiftTimePerformance.WriteToStream(customizations.ownedShiftTimePerformances[i], writer);
		}
		writer.Write(customizations.selectedShiftTimePerf);



		// Tuning tail: four floats, the gear count, each ratio, the final ratio and the tire type
		// index; with six ratios it takes 16+4+24+4+4 = 52 bytes.
		writer.Write(customizations.selectedFrontCamberFactor);
		writer.Write(customizations.selectedRearCamberFactor);
		writer.Write(customizations.selectedSteeringAngleFactor);
		writer.Write(customizations.selectedWeightDistrFactor);
		// An empty ratio array writes a zero count and no ratios.
		writer.Write(customizations.selectedGearRatios.Length);
		for (int i = 0; i < customizations.selectedGearRatios.Length; i++)
		{
			writer.Write(customizations.selectedGearRatios[i]);
		}
		writer.Write(customizations.selectedFinalRatio);
		// With one item in every list, rim colors "0" and six gear ratios, the whole record is 36
		// + 11×12 + 18 + 52 = 238 bytes.
		writer.Write(customizations.selectedTireTypeIndex);
	}



	/// <summary>
	/// Builds a fresh instance, so the default arrays and tuning defaults are replaced by what the
	/// stream holds; each array is reallocated to the count read just before its items.
	/// </summary>
	public static Customizations ReadFromStream(BinaryReader reader)
	{
		Customizations customizations = new Customizations();
		// Reads must mirror WriteToStream one for one; a skipped or extra read shifts every later
		// field, so later counts can come out as huge or negative numbers.
		customizations.owned = reader.ReadBoolean();
		customizations.isTurboAfterMarket = reader.ReadBoolean();
		customizations.isTurboDisabled = reader.ReadBoolean();
		customizations.isLastSelectionBodyColor = reader.ReadBoolean();

		customizations.turboPressureIncrease = reader.ReadSingle();
		customizations.engineMultiplier = reader.ReadSingle();
		customizations.firmwareMultiplier = reader.ReadSingle();
		customizations.airIntakeMultiplier = reader.ReadSingle();
		customizations.exhaustMultiplier = reader.ReadSingle();
		customizations.weightRedMultiplier = reader.ReadSingle();
		customizations.suspHeightMultiplier = reader.ReadSingle();
		customizations.shiftTimeMultiplier = reader.ReadSingle();


		// A negative count makes the allocation throw OverflowException; a count larger than the
		// remaining data ends in EndOfStreamException while the items are read.
		customizations.ownedVinyls = new OwnedVinyl[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedVinyls.Length; i++)
		{
			customizations.ownedVinyls[i] = OwnedVinyl.ReadFromStream(reader);
		}
		// The selected value is kept as stored and not checked against the list just read, so an
		// empty list can still come with any selected value.
		customizations.selectedVinyl = reader.ReadInt32();

		customizations.ownedBodyColors = new OwnedBodyColor[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedBodyColors.Length; i++)
		{
			customizations.ownedBodyColors[i] = OwnedBodyColor.ReadFromStream(reader);
		}
		customizations.selectedBodyColor = reader.ReadInt32();

		customizations.ownedRims = new OwnedRim[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedRims.Length; i++)
		{
			customizations.ownedRims[i] = OwnedRim.ReadFromStream(reader);
		}
		customizations.selectedRim = reader.ReadInt32();

		customizations.ownedTires = new OwnedTire[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedTires.Length; i++)
		{
			customizations.ownedTires[i] = OwnedTire.ReadFromStream(reader);
		}
		customizations.selectedTire = reader.ReadInt32();





		// The performance lists come back in the written order: engine, turbo, firmware, air
		// intake, exhaust, weightRed, suspHeight, shiftTime.
		customizations.ownedEnginePerformances = new OwnedEnginePerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedEnginePerformances.Length; i++)
		{
			customizations.ownedEnginePerformances[i] = OwnedEnginePerformance.ReadFromStream(reader);
		}
		customizations.selectedEnginePerf = reader.ReadInt32();

		customizations.ownedTurboPerformances = new OwnedTurboPerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedTurboPerformances.Length; i++)
		{
			customizations.ownedTurboPerformances[i] = OwnedTurboPerformance.ReadFromStream(reader);
		}
		customizations.selectedTurboPerf = reader.ReadInt32();

		customizations.ownedFirmwarePerformances = new OwnedFirmwarePerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedFirmwarePerformances.Length; i++)
		{
			customizations.ownedFirmwarePerformances[i] = OwnedFirmwarePerformance.ReadFromStream(reader);
		}
		customizations.selectedFirmwarePerf = reader.ReadInt32();

		customizations.ownedAirIntakePerformances = new OwnedAirIntakePerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedAirIntakePerformances.Length; i++)
		{
			customizations.ownedAirIntakePerformances[i] = OwnedAirIntakePerformance.ReadFromStream(reader);
		}
		customizations.selectedAirIntakePerf = reader.ReadInt32();

		customizations.ownedExhaustPerformances = new OwnedExhaustPerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedExhaustPerformances.Length; i++)
		{
			customizations.ownedExhaustPerformances[i] = OwnedExhaustPerformance.ReadFromStream(reader);
		}
		customizations.selectedExhaustPerf = reader.ReadInt32();

		customizations.ownedWeightRedPerformances = new OwnedWeightRedPerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedWeightRedPerformances.Length; i++)
		{
			customizations.ownedWeightRedPerformances[i] = OwnedWeightRedPerformance.ReadFromStream(reader);
		}
		customizations.selectedWeightRedPerf = reader.ReadInt32();

		customizations.ownedSuspHeightPerformances = new OwnedSuspHeightPerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedSuspHeightPerformances.Length; i++)
		{
			customizations.ownedSuspHeightPerformances[i] = OwnedSuspHeightPerformance.ReadFromStream(reader);
		}
		customizations.selectedSuspHeightPerf = reader.ReadInt32();

		customizations.ownedShiftTimePerformances = new OwnedShiftTimePerformance[reader.ReadInt32()];
		for (int i = 0; i < customizations.ownedShiftTimePerformances.Length; i++)
		{
			customizations.ownedShiftTimePerformances[i] = OwnedShiftTimePerformance.ReadFromStream(reader);
		}
		customizations.selectedShiftTimePerf = reader.ReadInt32();


		customizations.selectedFrontCamberFactor = reader.ReadSingle();
		customizations.selectedRearCamberFactor = reader.ReadSingle();
		customizations.selectedSteeringAngleFactor = reader.ReadSingle();
		customizations.selectedWeightDistrFactor = reader.ReadSingle();
		// A zero count yields an empty, non-null array, so a round trip never leaves
		// selectedGearRatios null.
		customizations.selectedGearRatios = new float[reader.ReadInt32()];
		for (int i = 0; i < customizations.selectedGearRatios.Length; i++)
		{
			customizations.selectedGearRatios[i] = reader.ReadSingle();
		}
		customizations.selectedFinalRatio = reader.ReadSingle();
		customizations.selectedTireTypeIndex = reader.ReadInt32();

		// The reader is left just after selectedTireTypeIndex, which is where
		// Vehicle.ReadFromStream continues with the best results.
		return customizations;
	}
}
