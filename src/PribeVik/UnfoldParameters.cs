/*
 * Turns the plugin's stored dialog data into one read-only set of typed settings for unfolding a
 * part. The settings cover the unfolded part, any unlisted and secondary parts, welds, angle text,
 * neighbour parts, the remaining level plate, rectangles and copied attributes. The constructor
 * first copies the raw values and turns integer codes into enums, then calls ApplyDefaults.
 * ApplyDefaults replaces every value the plugin reports as unset with a fallback and checks the
 * part profile by inserting a temporary plate into the open model. ReadInputs must be called after
 * construction to take the picked point and object; IsValid then tells the caller whether both are
 * usable.
 */
using pelnovel;

using PribeVik;

using System;
using System.Collections.Generic;

using Tekla.Structures;
using Tekla.Structures.Dialog;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.Operations;
using Tekla.Structures.Plugins;
using Model = Tekla.Structures.Model.Model;

/// <summary>
/// Built once per plugin run from StructuresData; almost every property has a private setter, so
/// values only change inside the constructor, ApplyDefaults and ReadInputs.
/// </summary>
internal class UnfoldParameters
{
    /// <summary>
    /// Keeps the list passed to ReadInputs; that method checks it for null or emptiness before
    /// indexing it.
    /// </summary>
    private List<PluginBase.InputDefinition> inputs;

    /// <summary>
    /// Gives access to IsDefaultValue, which ApplyDefaults uses to spot unset dialog values, and to
    /// the Localization used for the profile prompt.
    /// </summary>
    private PribeVikPlugin Plugin;

    /// <summary>
    /// Sets IsValid to true here; only ReadInputs can later set it to false. Enum fields start from
    /// a fallback value and change only when the integer code matches one of the listed cases, so
    /// any other code keeps the fallback.
    /// </summary>
    public UnfoldParameters(PribeVikPlugin Plugin, StructuresData pData)
    {
        IsValid = true;
        this.Plugin = Plugin;
        this.Model = new Model();

        // Number of decimals the dialog uses for length units, read once from the current
        // settings.
        UnitDecimals = FormBase.GetUnitDecimals(dotdiaUnitTypes_e.dotdiaUnitLength);

        PartProfile = pData.plProfile;

        PartPrefix = pData.plPrefix;

        PartStartNumber = pData.plStartNumber;

        PartMaterial = pData.plMaterial;

        PartName = pData.plName;

        PartClass = pData.plClass;

        SecondaryPrefix = pData.pl2Prefix;

        SecondaryStartNumber = pData.pl2StartNumber;

        // unfoldOrder 1 gives First and 2 gives Second; 0 or any other value keeps Default.
        UnfoldOrder = UnfoldOrderMode.Default;

        if (pData.unfoldOrder == 1)
        {
            UnfoldOrder = UnfoldOrderMode.First;
        }
        else if (pData.unfoldOrder == 2)
        {
            UnfoldOrder = UnfoldOrderMode.Second;
        }

        // Tolerance is not assigned earlier in the constructor, so it is still 0 here and always
        // becomes CS_EPSILON.
        if (Tolerance <= 0)
        {
            Tolerance = Constants.CS_EPSILON;
        }

        // distanceOne is taken first and may be overwritten just below when the double result type
        // is chosen.
        Distance = pData.distanceOne;

        ResultType = ResultType2.None;

        // typeResult 1 means Double and forces Distance to 0; 2 means Single and keeps
        // distanceOne; anything else leaves None.
        if (pData.typeResult == 1)
        {
            ResultType = ResultType2.Double;
            Distance = 0;
        }
        else if (pData.typeResult == 2)
        {
            ResultType = ResultType2.Single;
        }

        BigCutMode = BigCutMode2.None;

        // bigCuts 1, 2 and 3 map to Trim, Split and Remove; every other value leaves None.
        if (pData.bigCuts == 1)
        {
            BigCutMode = BigCutMode2.Trim;
        }
        else if (pData.bigCuts == 2)
        {
            BigCutMode = BigCutMode2.Split;
        }
        else if (pData.bigCuts == 3)
        {
            BigCutMode = BigCutMode2.Remove;
        }

        // Only the exact value 1 turns the unlisted parts on; 0 or any other value leaves them
        // off.
        CreateUnlisted = pData.unliCreate == 1;

        UnlistedProfile = pData.unliProfile;

        UnlistedPrefix = pData.unliPrefix;

        UnlistedStartNumber = pData.unliStartNumber;

        UnlistedMaterial = pData.unliMaterial;

        UnlistedName = pData.unliName;

        UnlistedClass = pData.unliClass;

        BigAttachment = AttachType.None;

        // Only code 1 is mapped for the big part attachment, so a value of 2 still gives None,
        // unlike the neighbour and level attachments.
        if (pData.bigAttach == 1) BigAttachment = AttachType.First;

        // Welding
        WeldSizeAbove = pData.weldingSizeAbove;
        WeldSizeBelow = pData.weldingSizeBelow;
        // Weld types arrive as integer codes; intToBaseWeldType maps 0 to 26 and falls back to no
        // weld for any other code.
        WeldTypeAbove = intToBaseWeldType(pData.weldingTypeAbove);
        WeldTypeBelow = intToBaseWeldType(pData.weldingTypeBelow);
        WeldAngleAbove = pData.weldingAngleAbove;
        WeldAngleBelow = pData.weldingAngleBelow;
        WeldContourAbove = pData.weldingContourAbove;
        WeldContourBelow = pData.weldingContourBelow;

        WeldFinishAbove = pData.weldingFinishAbove;
        WeldFinishBelow = pData.weldingFinishBelow;
        WeldLengthAbove = pData.weldingLengthAbove;
        WeldLengthBelow = pData.weldingLengthBelow;
        WeldPitchAbove = pData.weldingPitchAbove;
        WeldPitchBelow = pData.weldingPitchBelow;

        WeldEdge = pData.weldingEdge;
        WeldShop = pData.weldingShop;
        WeldRootFace = pData.weldingRFT;
        WeldStitch = pData.weldingStitch;
        WeldEffectiveThroat = pData.weldingEfThroat;
        WeldRootOpening = pData.weldingRootOpening;

        // Text angle
        TextAnglePrefix = pData.textAnglePref;
        TextAnglePostfix = pData.textAnglePost;

        TextAngleFormat = pData.TextAngleFormat;
        // Only code 1 is carried over; every other angle type code becomes 0.
        TextAngleType = 0;
        if (pData.textAngleType == 1) {
            TextAngleType = 1;
        }

        // Neighbouring parts
        NeighbourFilter = new NameFilter(pData.nbpFilter, pData.nbpDistance);

        // Space, comma and semicolon all separate entries, and empty entries are dropped, so "A,
        // B;;C" yields A, B and C.
        char[] charFilter = { ' ', ',', ';' };

        // Entries repeated in the text are added only once, because AddName and AddClass skip
        // values already in their lists.
        string[] names = pData.nbpNames.Split(charFilter, StringSplitOptions.RemoveEmptyEntries);

        string[] classes = pData.nbpClasses.Split(charFilter, StringSplitOptions.RemoveEmptyEntries);

        foreach (string name in names)
        {
            NeighbourFilter.AddName(name);
        }

        foreach (string className in classes)
        {
            NeighbourFilter.AddClass(className);
        }

        NeighbourNegativeProfile = pData.neiNegProfile;
        // The flag is inverted: a stored 0 means negative volumes are skipped, and any other value
        // means they are created.
        NeighbourSkipNegativeVolume = pData.neiNegVolCreate == 0;

        // neiProfilesCreate 1 gives First (also named Separate) and 2 gives Both (also named
        // MatchPosition).
        NeighbourProfilesMode = NeighbourProfilesMode2.None;

        if (pData.neiProfilesCreate == 1)
            NeighbourProfilesMode = NeighbourProfilesMode2.First;
        else if (pData.neiProfilesCreate == 2)
            NeighbourProfilesMode = NeighbourProfilesMode2.Both;

        NeighbourProfile1 = pData.neiProfile1;
        NeighbourProfile2 = pData.neiProfile2;
        NeighbourPrefix1 = pData.neiPrefix1;
        NeighbourPrefix2 = pData.neiPrefix2;

        NeighbourStartNumber1 = pData.neiStartNumber1;
        NeighbourStartNumber2 = pData.neiStartNumber2;

        NeighbourMaterial = pData.neiMaterial;
        NeighbourName = pData.neiName;
        NeighbourClass = pData.neiClass;

        NeighbourUdaPartPosition = pData.neiUDAPartPos;
        NeighbourUdaAssemblyPosition = pData.neiUDAAssPos;
        NeighbourUdaName = pData.neiUDAName;
        NeighbourUdaProfile = pData.neiUDAProfile;
        NeighbourUdaClass = pData.neiUDAClass;

        // neiAttach 1 gives First and 2 gives Second, which the enum also names Weld and Assembly.
        NeighbourAttachment = AttachType.None;

        if (pData.neiAttach == 1)
            NeighbourAttachment = AttachType.First;
        else if (pData.neiAttach == 2)
            NeighbourAttachment = AttachType.Second;

        // Remaining plate, cut using the unfolded part
        CreateLevel = pData.levCreate == 1;
        // Must be set before ApplyDefaults runs, because the fallback level name is chosen from
        // this flag.
        LevelNameByType = pData.levNameType == 1;
        LevelProfile = pData.levProfile;
        LevelPrefix = pData.levPrefix;
        LevelStartNumber = pData.levStartNumber;
        LevelMaterial = pData.levMaterial;
        LevelClass = pData.levClass;
        LevelLength = pData.levLength;
        LevelUda = pData.levUDA;
        LevelName = pData.levName;

        // levRefer 1, 2 and 3 map to Top, Bottom and Middle, so a stored 0 becomes Unset rather
        // than Top.
        LevelReference = LevelReferenceMode.Unset;
        if (pData.levRefer == 1) LevelReference = LevelReferenceMode.Top;
        else if (pData.levRefer == 2) LevelReference = LevelReferenceMode.Bottom;
        else if (pData.levRefer == 3) LevelReference = LevelReferenceMode.Middle;

        LevelAttachment = AttachType.None;
        if (pData.levAttach == 1) LevelAttachment = AttachType.First;
        else if (pData.levAttach == 2) LevelAttachment = AttachType.Second;

        // Rectangles
        RectangleCalculation = RectangleCalculationMode.Off;
        // recCalculate 1, 2 and 3 select length, width or both; any other value leaves the
        // calculation Off.
        if (pData.recCalculate == 1) RectangleCalculation = RectangleCalculationMode.ByLength;
        else if (pData.recCalculate == 2) RectangleCalculation = RectangleCalculationMode.ByWidth;
        else if (pData.recCalculate == 3) RectangleCalculation = RectangleCalculationMode.ByBoth;

        RectangleLength = pData.recLength;
        RectangleWidth = pData.recWidth;
        RectanglePrefix = pData.recPrefix;
        RectangleStartNumber = pData.recStartNumber;
        RectangleMaterial = pData.recMaterial;
        RectangleName = pData.recName;
        RectangleClass = pData.recClass;
        RectangleOffset = pData.recOffset;

        // Copied values
        CopyPartPosition = pData.CopyPartPos;
        // The copied values are plain text and get no fallback in ApplyDefaults.
        CopyAssemblyPosition = pData.CopyAssPos;
        CopyNumberOfParts = pData.CopyNumberOfParts;
        CopyNumberOfPartsModifier = pData.CopyNumOfPartsMod;

        CopyPartGuid = pData.CopyPartGUID;
        CopyAssemblyGuid = pData.CopyAssGUID;

        CopyUda01 = pData.CopyUDA01;
        CopyUda02 = pData.CopyUDA02;
        CopyUda03 = pData.CopyUDA03;
        CopyUda04 = pData.CopyUDA04;
        CopyUda05 = pData.CopyUDA05;
        CopyUda06 = pData.CopyUDA06;
        CopyUda07 = pData.CopyUDA07;
        CopyUda08 = pData.CopyUDA08;
        CopyUda09 = pData.CopyUDA09;
        CopyUda10 = pData.CopyUDA10;

        // Runs last, so every value read above is already in place before it is checked and
        // replaced.
        ApplyDefaults();
    }

    public int UnitDecimals { get; private set; }

    /// <summary>
    /// Starts true in the constructor; ReadInputs is the only place that sets it to false, and
    /// nothing sets it back to true.
    /// </summary>
    public bool IsValid { get; private set; }

    public Model Model { get; private set; }

    public ModelObject SelectedObject { get; private set; }

    public Point ReferencePoint { get; private set; }

    /// <summary>
    /// Always CS_EPSILON after construction, since the constructor leaves it at 0 until the check
    /// replaces it.
    /// </summary>
    public double Tolerance { get; private set; }

    public string SecondaryPrefix { get; private set; }

    public int? SecondaryStartNumber { get; private set; }

    public int? PartClass { get; private set; }

    public string PartMaterial { get; private set; }

    public string PartName { get; private set; }

    public string PartPrefix { get; private set; }

    public string PartProfile { get; private set; }

    public int? PartStartNumber { get; private set; }

    public UnfoldOrderMode UnfoldOrder { get; private set; }

    public AttachType BigAttachment { get; private set; }

    public BigCutMode2 BigCutMode { get; private set; }

    public double Distance { get; private set; }

    public ResultType2 ResultType { get; private set; }

    public int UnlistedClass { get; private set; }

    /// <summary>
    /// The only setting with a public setter, so callers can switch unlisted part creation after
    /// construction.
    /// </summary>
    public bool CreateUnlisted { get; set; }

    public string UnlistedMaterial { get; private set; }

    public string UnlistedName { get; private set; }

    public string UnlistedPrefix { get; private set; }

    public string UnlistedProfile { get; private set; }

    public int UnlistedStartNumber { get; private set; }

    public int TextAngleFormat { get; private set; }

    public string TextAnglePostfix { get; private set; }

    public string TextAnglePrefix { get; private set; }

    public int TextAngleType { get; private set; }

    public double WeldAngleAbove { get; private set; }

    public double WeldAngleBelow { get; private set; }

    public int WeldContourAbove { get; private set; }

    public int WeldContourBelow { get; private set; }

    public int WeldEdge { get; private set; }

    public double WeldEffectiveThroat { get; private set; }

    public int WeldFinishAbove { get; private set; }

    public int WeldFinishBelow { get; private set; }

    public double WeldLengthAbove { get; private set; }

    public double WeldLengthBelow { get; private set; }

    public double WeldPitchAbove { get; private set; }

    public double WeldPitchBelow { get; private set; }

    public double WeldRootFace { get; private set; }

    public double WeldRootOpening { get; private set; }

    public int WeldShop { get; private set; }

    public double WeldSizeAbove { get; private set; }

    public double WeldSizeBelow { get; private set; }

    public int WeldStitch { get; private set; }

    public BaseWeld.WeldTypeEnum WeldTypeAbove { get; private set; }

    public BaseWeld.WeldTypeEnum WeldTypeBelow { get; private set; }

    public AttachType NeighbourAttachment { get; private set; }

    public int NeighbourClass { get; private set; }

    public NameFilter NeighbourFilter { get; private set; }

    public string NeighbourMaterial { get; private set; }

    public string NeighbourName { get; private set; }

    public string NeighbourNegativeProfile { get; private set; }

    public bool NeighbourSkipNegativeVolume { get; private set; }

    public string NeighbourPrefix1 { get; private set; }

    public string NeighbourPrefix2 { get; private set; }

    public string NeighbourProfile1 { get; private set; }

    public double NeighbourProfile2 { get; private set; }

    public NeighbourProfilesMode2 NeighbourProfilesMode { get; private set; }

    public int NeighbourStartNumber1 { get; private set; }

    public int NeighbourStartNumber2 { get; private set; }

    public string NeighbourUdaAssemblyPosition { get; private set; }

    public string NeighbourUdaClass { get; private set; }

    public string NeighbourUdaName { get; private set; }

    public string NeighbourUdaPartPosition { get; private set; }

    public string NeighbourUdaProfile { get; private set; }

    public AttachType LevelAttachment { get; private set; }

    public int LevelClass { get; private set; }

    public bool CreateLevel { get; private set; }

    public double LevelLength { get; private set; }

    public string LevelMaterial { get; private set; }

    public string LevelName { get; private set; }

    public bool LevelNameByType { get; private set; }

    public string LevelPrefix { get; private set; }

    public string LevelProfile { get; private set; }

    public LevelReferenceMode LevelReference { get; private set; }

    public int LevelStartNumber { get; private set; }

    public string LevelUda { get; private set; }

    public RectangleCalculationMode RectangleCalculation { get; private set; }

    public int RectangleClass { get; private set; }

    public string RectangleLength { get; private set; }

    public string RectangleMaterial { get; private set; }

    public string RectangleName { get; private set; }

    public double RectangleOffset { get; private set; }

    public string RectanglePrefix { get; private set; }

    public int RectangleStartNumber { get; private set; }

    public string RectangleWidth { get; private set; }

    public string CopyAssemblyGuid { get; private set; }

    public string CopyAssemblyPosition { get; private set; }

    public string CopyNumberOfPartsModifier { get; private set; }

    public string CopyNumberOfParts { get; private set; }

    public string CopyPartGuid { get; private set; }

    public string CopyPartPosition { get; private set; }

    public string CopyUda01 { get; private set; }

    public string CopyUda02 { get; private set; }

    public string CopyUda03 { get; private set; }

    public string CopyUda04 { get; private set; }

    public string CopyUda05 { get; private set; }

    public string CopyUda06 { get; private set; }

    public string CopyUda07 { get; private set; }

    public string CopyUda08 { get; private set; }

    public string CopyUda09 { get; private set; }

    public string CopyUda10 { get; private set; }

    /// <summary>
    /// Expects the picked point at index 0 and the identifier of the picked object at index 1. An
    /// empty or null list, a missing second entry, inputs of the wrong type or an identifier the
    /// model cannot resolve all leave IsValid false instead of throwing.
    /// </summary>
    public void ReadInputs(List<PluginBase.InputDefinition> Input)
    {
        try
        {
            this.inputs = Input;

            // On this branch ReferencePoint and SelectedObject stay null, so the null check below
            // also fails and IsValid stays false.
            if (this.inputs == null || this.inputs.Count == 0)
            {
                IsValid = false;
            }
            else
            {
                // The as casts give null for an input of another type, and the null check below
                // turns that into an invalid result.
                ReferencePoint = Input[0].GetInput() as Point;
                // A list with only one entry makes this index throw, and the catch block marks the
                // parameters invalid.
                Identifier id = Input[1].GetInput() as Identifier;
                SelectedObject = Model.SelectModelObject(id);
            }

            // Both the point and the object are needed; losing either one makes the whole input
            // set invalid.
            if (SelectedObject == null || ReferencePoint == null)
            {
                IsValid = false;
            }
        }
        catch
        {
            // Any exception from reading or resolving the inputs is swallowed and only recorded
            // through IsValid.
            IsValid = false;
        }
    }

    /// <summary>
    /// Maps the dialog's weld type code to the Tekla enum in the order of the switch, from 0 for no
    /// weld to 26 for an inclined weld.
    /// </summary>
    BaseWeld.WeldTypeEnum intToBaseWeldType(int intType)
    {
        // Gives the result for codes outside 0 to 26, since the switch has no default branch; for
        // example, 27 or -1 return WELD_TYPE_NONE.
        BaseWeld.WeldTypeEnum Type = BaseWeld.WeldTypeEnum.WELD_TYPE_NONE;

        switch(intType)
        {
            case 0:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_NONE;
                break;
            case 1:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_FILLET;
                break;
            case 2:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_BEVEL_GROOVE_SINGLE_V_BUTT;
                break;
            case 3:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_BEVEL_GROOVE_SINGLE_BEVEL_BUTT;
                break;
            case 4:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SQUARE_GROOVE_SQUARE_BUTT;
                break;
            case 5:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SINGLE_V_BUTT_WITH_BROAD_ROOT_FACE;
                break;
            case 6:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SINGLE_BEVEL_BUTT_WITH_BROAD_ROOT_FACE;
                break;
            case 7:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_U_GROOVE_SINGLE_U_BUTT;
                break;
            case 8:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_J_GROOVE_J_BUTT;
                break;
            case 9:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_FLARE_V_GROOVE;
                break;
            case 10:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_FLARE_BEVEL_GROOVE;
                break;
            case 11:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_EDGE_FLANGE;
                break;
            case 12:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_CORNER_FLANGE;
                break;
            case 13:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_PLUG;
                break;
            case 14:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_BEVEL_BACKING;
                break;
            case 15:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SPOT;
                break;
            case 16:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SEAM;
                break;
            case 17:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_SLOT;
                break;
            case 18:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_PARTIAL_PENETRATION_SINGLE_BEVEL_BUTT_PLUS_FILLET;
                break;
            case 19:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_PARTIAL_PENETRATION_SQUARE_GROOVE_PLUS_FILLET;
                break;
            case 20:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_MELT_THROUGH;
                break;
            case 21:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_V_BUTT;
                break;
            case 22:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_STEEP_FLANKED_BEVEL_GROOVE_SINGLE_BEVEL_BUTT;
                break;
            case 23:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_EDGE_WELD;
                break;
            case 24:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_ISO_SURFACING;
                break;
            case 25:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_FOLD;
                break;
            case 26:
                Type = BaseWeld.WeldTypeEnum.WELD_TYPE_INCLINED;
                break;
        }

        return Type;
    }

    /// <summary>
    /// Normalises every value read in the constructor. The profile is trimmed first, then unset
    /// values are replaced one group at a time, and the profile is tested in the model last, so the
    /// test sees the trimmed text.
    /// </summary>
    private void ApplyDefaults()
    {
        // Keep the leading text of the profile, its digits and at most one separator between them
        string profile = string.Empty;
        // leading stays true while only non-digits have been read; separatorSeen records that one
        // non-digit has already followed the digits.
        bool leading = true;
        bool separatorSeen = false;

        // Worked examples: "PL10*200" stays "PL10*200"; "PL10*200*5" becomes "PL10*200", because
        // the loop stops at the second '*'; "PL10 BENT" becomes "PL10 ", because 'B' is a second
        // non-digit after the digits.
        foreach (char ch in PartProfile)
        {
            // Every non-digit before the first digit is kept, so a profile with no digits at all
            // is copied whole.
            if (!char.IsDigit(ch) && leading)
            {
                profile += ch.ToString();
                continue;
            }

            if (char.IsDigit(ch))
            {
                profile += ch.ToString();
                leading = false;
            }
            else
            {
                // Any second non-digit after the digits ends the scan, and it and all later
                // characters are dropped.
                if (separatorSeen)
                {
                    break;
                }

                profile += ch.ToString();
                leading = false;
                separatorSeen = true;
            }
        }

        // Trimming happens before the default check, so IsDefaultValue sees the shortened text.
        PartProfile = profile;

        // Unset part values become null rather than a fallback, which leaves the unfolded part's
        // own value in place for those fields.
        if (Plugin.IsDefaultValue(PartProfile)) PartProfile = null;
        if (Plugin.IsDefaultValue(PartPrefix)) PartPrefix = null;
        if (Plugin.IsDefaultValue(SecondaryPrefix)) SecondaryPrefix = null;

        // A null start number is replaced by Constants.DEF before the check, so both null and the
        // default marker end up as null.
        if (Plugin.IsDefaultValue(PartStartNumber.GetValueOrDefault(Constants.DEF)))
            PartStartNumber = null;

        if (Plugin.IsDefaultValue(SecondaryStartNumber.GetValueOrDefault(Constants.DEF)))
            SecondaryStartNumber = null;

        if (Plugin.IsDefaultValue(PartMaterial)) PartMaterial = null;
        if (Plugin.IsDefaultValue(PartName)) PartName = null;

        // Class values below 1 are also cleared; for a null PartClass the lifted comparison is
        // false, and the DEF substitution decides the result.
        if (Plugin.IsDefaultValue(PartClass.GetValueOrDefault(Constants.DEF)) || PartClass < 1)
            PartClass = null;

        // An unset distance becomes 0, the same value the Double result type forces in the
        // constructor.
        if (Plugin.IsDefaultValue(Distance)) Distance = 0;

        // The unlisted part gets lookup values for profile and name, empty prefix and material,
        // start number 1 and class 99.
        if (Plugin.IsDefaultValue(UnlistedProfile)) UnlistedProfile = DataLookup.GetValue(47084);
        if (Plugin.IsDefaultValue(UnlistedPrefix)) UnlistedPrefix = string.Empty;
        if (Plugin.IsDefaultValue(UnlistedStartNumber)) UnlistedStartNumber = 1;
        if (Plugin.IsDefaultValue(UnlistedMaterial)) UnlistedMaterial = string.Empty;
        if (Plugin.IsDefaultValue(UnlistedName)) UnlistedName = DataLookup.GetValue(47045);
        // Non-positive classes are treated like unset ones: both 0 and -5 become 99.
        if (Plugin.IsDefaultValue(UnlistedClass) || UnlistedClass < 1) UnlistedClass = 99;

        // Every unset weld value falls back to 0.
        if (Plugin.IsDefaultValue(WeldSizeAbove)) WeldSizeAbove = 0;
        if (Plugin.IsDefaultValue(WeldSizeBelow)) WeldSizeBelow = 0;
        if (Plugin.IsDefaultValue(WeldAngleAbove)) WeldAngleAbove = 0;
        if (Plugin.IsDefaultValue(WeldAngleBelow)) WeldAngleBelow = 0;
        if (Plugin.IsDefaultValue(WeldContourAbove)) WeldContourAbove = 0;
        if (Plugin.IsDefaultValue(WeldContourBelow)) WeldContourBelow = 0;
        if (Plugin.IsDefaultValue(WeldFinishAbove)) WeldFinishAbove = 0;
        if (Plugin.IsDefaultValue(WeldFinishBelow)) WeldFinishBelow = 0;
        if (Plugin.IsDefaultValue(WeldLengthAbove)) WeldLengthAbove = 0;
        if (Plugin.IsDefaultValue(WeldLengthBelow)) WeldLengthBelow = 0;
        if (Plugin.IsDefaultValue(WeldPitchAbove)) WeldPitchAbove = 0;
        if (Plugin.IsDefaultValue(WeldPitchBelow)) WeldPitchBelow = 0;
        if (Plugin.IsDefaultValue(WeldEdge)) WeldEdge = 0;
        if (Plugin.IsDefaultValue(WeldShop)) WeldShop = 0;
        if (Plugin.IsDefaultValue(WeldRootFace)) WeldRootFace = 0;
        if (Plugin.IsDefaultValue(WeldStitch)) WeldStitch = 0;
        if (Plugin.IsDefaultValue(WeldEffectiveThroat)) WeldEffectiveThroat = 0;
        if (Plugin.IsDefaultValue(WeldRootOpening)) WeldRootOpening = 0;

        if (Plugin.IsDefaultValue(TextAnglePrefix)) TextAnglePrefix = string.Empty;
        if (Plugin.IsDefaultValue(TextAnglePostfix)) TextAnglePostfix = string.Empty;
        // Formats outside 0 to 6 are reset to 0; for example, 7 becomes 0, while 3 is kept.
        if (Plugin.IsDefaultValue(TextAngleFormat) || TextAngleFormat < 0 || TextAngleFormat > 6) TextAngleFormat = 0;

        if (Plugin.IsDefaultValue(NeighbourNegativeProfile)) NeighbourNegativeProfile = DataLookup.GetValue(47031);
        if (Plugin.IsDefaultValue(NeighbourProfile1)) NeighbourProfile1 = DataLookup.GetValue(47031);
        if (Plugin.IsDefaultValue(NeighbourProfile2)) NeighbourProfile2 = 1;
        if (Plugin.IsDefaultValue(NeighbourPrefix1)) NeighbourPrefix1 = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourPrefix2)) NeighbourPrefix2 = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourStartNumber1)) NeighbourStartNumber1 = 1;
        if (Plugin.IsDefaultValue(NeighbourStartNumber2)) NeighbourStartNumber2 = 1;
        if (Plugin.IsDefaultValue(NeighbourMaterial)) NeighbourMaterial = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourName)) NeighbourName = DataLookup.GetValue(47035);
        if (Plugin.IsDefaultValue(NeighbourClass) || NeighbourClass < 1) NeighbourClass = 99;
        if (Plugin.IsDefaultValue(NeighbourUdaPartPosition)) NeighbourUdaPartPosition = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourUdaAssemblyPosition)) NeighbourUdaAssemblyPosition = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourUdaName)) NeighbourUdaName = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourUdaProfile)) NeighbourUdaProfile = string.Empty;
        if (Plugin.IsDefaultValue(NeighbourUdaClass)) NeighbourUdaClass = string.Empty;

        if (Plugin.IsDefaultValue(LevelProfile)) LevelProfile = DataLookup.GetValue(47084);
        if (Plugin.IsDefaultValue(LevelPrefix)) LevelPrefix = DataLookup.GetValue(47009);
        if (Plugin.IsDefaultValue(LevelStartNumber)) LevelStartNumber = 1;
        if (Plugin.IsDefaultValue(LevelMaterial)) LevelMaterial = string.Empty;
        if (Plugin.IsDefaultValue(LevelClass) || LevelClass <= 0) LevelClass = 99;
        // A level length of 0 or less falls back to 10, like an unset one; for example, -2 becomes
        // 10.
        if (Plugin.IsDefaultValue(LevelLength) || LevelLength <= 0) LevelLength = 10;
        if (Plugin.IsDefaultValue(LevelUda)) LevelUda = string.Empty;

        // Which lookup value is used depends on LevelNameByType, which the constructor sets from
        // levNameType before this method runs.
        if (Plugin.IsDefaultValue(LevelName))
        {
            if (LevelNameByType)
                LevelName = DataLookup.GetValue(47009);
            else
                LevelName = DataLookup.GetValue(47015);
        }

        if (Plugin.IsDefaultValue(RectangleLength)) RectangleLength = string.Empty;
        if (Plugin.IsDefaultValue(RectangleWidth)) RectangleWidth = string.Empty;
        if (Plugin.IsDefaultValue(RectanglePrefix)) RectanglePrefix = string.Empty;
        if (Plugin.IsDefaultValue(RectangleStartNumber)) RectangleStartNumber = 1;
        if (Plugin.IsDefaultValue(RectangleMaterial)) RectangleMaterial = string.Empty;
        if (Plugin.IsDefaultValue(RectangleName)) RectangleName = DataLookup.GetValue(47017);
        if (Plugin.IsDefaultValue(RectangleClass) || RectangleClass < 1) RectangleClass = 1;
        if (Plugin.IsDefaultValue(RectangleOffset)) RectangleOffset = 0;

        // A profile the model rejects is cleared and a localised prompt is shown; the run goes on,
        // and IsValid is not changed.
        if (!CheckProfile(PartProfile))
        {
            PartProfile = null;
            Operation.DisplayPrompt(Plugin.Localization.GetText(DataLookup.GetValue(46999)));
        }
    }

    /// <summary>
    /// Returns true for null without touching the model; otherwise it tests whether the model
    /// accepts the text as a plate profile.
    /// </summary>
    private bool CheckProfile(string profile)
    {
        bool result = true;

        if (profile == null)
        {
            return result;
        }

        // Insert a temporary plate to see whether the profile is accepted
        ContourPlate plate = new ContourPlate();
        // The plate is a triangle with corners at (0,0,0), (1000,0,0) and (1000,1000,0), which
        // gives Insert a valid contour so that only the profile string decides the result.
        plate.Class = DataLookup.GetValue(47083);
        plate.Contour.ContourPoints.Add(new ContourPoint(new Point(0, 0, 0), new Chamfer()));
        plate.Contour.ContourPoints.Add(new ContourPoint(new Point(1000, 0, 0), new Chamfer()));
        plate.Contour.ContourPoints.Add(new ContourPoint(new Point(1000, 1000, 0), new Chamfer()));
        plate.Profile.ProfileString = profile;

        // A failed Insert leaves nothing in the model, so only a successful insert needs the
        // Delete below.
        if (!plate.Insert())
        {
            result = false;
        }
        else
        {
            // The test plate is removed right away, so a check that passes leaves no test plate in
            // the model.
            plate.Delete();
        }

        return result;
    }

    /// <summary>
    /// Holds the neighbour part names and classes. Matches decides from both lists whether a part
    /// counts as a neighbour, and FilterText and Distance carry the filter text and search
    /// distance.
    /// </summary>
    public class NameFilter // Filter of parts by name and class
    {
        private List<string> classes;

        private List<string> names;

        /// <summary>
        /// An empty filter text is replaced by a lookup value; null is not equal to string.Empty,
        /// so a null text is kept as it is.
        /// </summary>
        public NameFilter(string filterText, double distance)
        {
            this.names = new List<string>();
            this.classes = new List<string>();

            if (filterText == string.Empty)
            {
                FilterText = DataLookup.GetValue(38653);
            }
            else
            {
                FilterText = filterText;
            }

            // Negative distances are clamped to 0, so -5 becomes 0 and 12.5 is kept.
            if (Compare.LT(distance, 0))
            {
                Distance = 0;
            }
            else
            {
                Distance = distance;
            }
        }

        public string FilterText { get; private set; }

        public double Distance { get; private set; }

        /// <summary>
        /// Both add methods keep their lists free of duplicates by checking Contains first.
        /// </summary>
        public void AddClass(string className)
        {
            if (!classes.Contains(className)){
                this.classes.Add(className);
            }
        }

        public void AddName(string name)
        {
            if (!names.Contains(name)) {
                this.names.Add(name);
            }
        }

        /// <summary>
        /// With both lists filled, a part must match a listed name and a listed class. With only
        /// one list filled, a match on that list is enough. With both lists empty, no part matches.
        /// </summary>
        public bool Matches(Part part)
        {
            // Example: names {A} and classes {3}; a part named A with class 3 matches, and a part
            // named A with class 5 does not.
            bool matches = names.Contains(part.Name) && classes.Contains(part.Class);

            // Example: no names and classes {3}; any part with class 3 matches, whatever its name.
            if (names.Count == 0)
            {
                matches |= classes.Contains(part.Class);
            }
            else if (classes.Count == 0)
            {
                matches |= names.Contains(part.Name);
            }

            return matches;
        }
    }

    /// <summary>
    /// Weld and Assembly are aliases with the same values as First and Second, so the constructor's
    /// code 1 or 2 can be read under either name.
    /// </summary>
    public enum AttachType { None = 0, First = 1, Second = 2, Weld = First, Assembly = Second }

    public enum BigCutMode2 { None = 0, Trim = 1, Split = 2, Remove = 3 }

    public enum RectangleCalculationMode { Off = 0, ByLength = 1, ByWidth = 2, ByBoth = 3 }

    /// <summary>
    /// Separate and MatchPosition share values with First and Both, so they compare equal to them.
    /// </summary>
    public enum NeighbourProfilesMode2 { None = 0, First = 1, Both = 2, Separate = First, MatchPosition = Both }

    /// <summary>
    /// Top is the enum value 0, but the constructor sets Top only for levRefer 1 and uses Unset,
    /// value 3, when no case matches.
    /// </summary>
    public enum LevelReferenceMode { Top = 0, Bottom = 1, Middle = 2, Unset = 3 }

    /// <summary>
    /// OutlineOnly is an alias of Single, which the constructor selects for typeResult 2.
    /// </summary>
    public enum ResultType2 { None = 0, Single = 1, Double = 2, OutlineOnly = Single }

    public enum UnfoldOrderMode { Default = 0, First = 1, Second = 2 }
}
