/*
 * Holds a flat set of public fields, each tagged with Tekla's StructuresField attribute so that
 * the Tekla plugin framework can match the field to a stored attribute by the attribute's string
 * key and read or write its value. The class has no methods and no logic of its own; it only
 * carries values. The fields are grouped by key prefixes such as pl, unli, Welding, nei, lev, rec
 * and Copy. Each field's C# type (string, int or double) sets what kind of value the matching
 * attribute must hold.
 */
namespace PribeVik
{
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using Tekla.Structures;
    using Tekla.Structures.Dialog;
    using Tekla.Structures.Catalogs;
    using Tekla.Structures.Dialog.UIControls;
    using Tekla.Structures.Geometry3d;
    using Tekla.Structures.Model;
    using Tekla.Structures.Model.UI;
    using Tekla.Structures.Plugins;

    /// <summary>
    /// No constructor or initializer assigns anything, so each string field starts as null and each
    /// int or double field starts as zero until a value is written into it; code reading a string
    /// field here can therefore see null.
    /// </summary>
    public class StructuresData
    {
        /// <summary>
        /// The string inside each StructuresField attribute is the binding key, not the field name.
        /// Renaming a field keeps its binding, but editing the key string breaks the match with any
        /// value stored under the old key.
        /// </summary>
        [StructuresField("pl2Prefix")]
        public string pl2Prefix;
        [StructuresField("pl2StartNumber")]
        public int pl2StartNumber;
        [StructuresField("plClass")]
        public int plClass;
        [StructuresField("plMaterial")]
        public string plMaterial;
        [StructuresField("plName")]
        public string plName;
        [StructuresField("plPrefix")]
        public string plPrefix;
        [StructuresField("plProfile")]
        public string plProfile;
        /// <summary>
        /// pl and pl2 each pair a string prefix with an int start number, and the unli, nei, lev
        /// and rec groups below follow the same prefix and start-number pattern.
        /// </summary>
        [StructuresField("plStartNumber")]
        public int plStartNumber;
        [StructuresField("unfoldOrder")]
        public int unfoldOrder;
        [StructuresField("bigAttach")]
        public int bigAttach;
        [StructuresField("bigCuts")]
        public int bigCuts;
        /// <summary>
        /// distanceOne is the only double in this run of int flags, so its attribute must carry a
        /// numeric value that can include a fraction.
        /// </summary>
        [StructuresField("distanceOne")]
        public double distanceOne;
        [StructuresField("typeResult")]
        public int typeResult;
        [StructuresField("unliClass")]
        public int unliClass;
        [StructuresField("unliCreate")]
        public int unliCreate;
        [StructuresField("unliMaterial")]
        public string unliMaterial;
        [StructuresField("unliName")]
        public string unliName;
        [StructuresField("unliPrefix")]
        public string unliPrefix;
        [StructuresField("unliProfile")]
        public string unliProfile;
        [StructuresField("unliStartNumber")]
        public int unliStartNumber;
        /// <summary>
        /// TextAngleFormat is the one field in the text group whose C# name starts with a capital
        /// letter; its key matches its name exactly, so it binds like the others.
        /// </summary>
        [StructuresField("TextAngleFormat")]
        public int TextAngleFormat;
        [StructuresField("textAnglePost")]
        public string textAnglePost;
        [StructuresField("textAnglePref")]
        public string textAnglePref;
        [StructuresField("textAngleType")]
        public int textAngleType;
        /// <summary>
        /// From here on, the keys start with Welding while the field names start lowercase. For
        /// example, key WeldingAngleAbove feeds field weldingAngleAbove, and only the key string
        /// counts for matching. Most entries come as Above and Below pairs that share a type.
        /// </summary>
        [StructuresField("WeldingAngleAbove")]
        public double weldingAngleAbove;
        [StructuresField("WeldingAngleBelow")]
        public double weldingAngleBelow;
        [StructuresField("WeldingContourAbove")]
        public int weldingContourAbove;
        [StructuresField("WeldingContourBelow")]
        public int weldingContourBelow;
        [StructuresField("WeldingEdge")]
        public int weldingEdge;
        [StructuresField("WeldingEfThroat")]
        public double weldingEfThroat;
        [StructuresField("WeldingFinishAbove")]
        public int weldingFinishAbove;
        [StructuresField("WeldingFinishBelow")]
        public int weldingFinishBelow;
        [StructuresField("WeldingLengthAbove")]
        public double weldingLengthAbove;
        [StructuresField("WeldingLengthBelow")]
        public double weldingLengthBelow;
        [StructuresField("WeldingPitchAbove")]
        public double weldingPitchAbove;
        [StructuresField("WeldingPitchBelow")]
        public double weldingPitchBelow;
        /// <summary>
        /// weldingRFT, weldingRootOpening and weldingEfThroat have no Above or Below variant and
        /// are single double values.
        /// </summary>
        [StructuresField("WeldingRFT")]
        public double weldingRFT;
        [StructuresField("WeldingRootOpening")]
        public double weldingRootOpening;
        [StructuresField("WeldingShop")]
        public int weldingShop;
        [StructuresField("WeldingSizeAbove")]
        public double weldingSizeAbove;
        [StructuresField("WeldingSizeBelow")]
        public double weldingSizeBelow;
        [StructuresField("WeldingStitch")]
        public int weldingStitch;
        [StructuresField("WeldingTypeAbove")]
        public int weldingTypeAbove;
        [StructuresField("WeldingTypeBelow")]
        public int weldingTypeBelow;
        /// <summary>
        /// nbpDistance is the only numeric value in the nbp group; the other three are plain
        /// strings with no parsing here.
        /// </summary>
        [StructuresField("nbpClasses")]
        public string nbpClasses;
        [StructuresField("nbpDistance")]
        public double nbpDistance;
        [StructuresField("nbpFilter")]
        public string nbpFilter;
        [StructuresField("nbpNames")]
        public string nbpNames;
        [StructuresField("neiAttach")]
        public int neiAttach;
        [StructuresField("neiClass")]
        public int neiClass;
        [StructuresField("neiMaterial")]
        public string neiMaterial;
        [StructuresField("neiName")]
        public string neiName;
        [StructuresField("neiNegProfile")]
        public string neiNegProfile;
        [StructuresField("neiNegVolCreate")]
        public int neiNegVolCreate;
        [StructuresField("neiPrefix1")]
        public string neiPrefix1;
        [StructuresField("neiPrefix2")]
        public string neiPrefix2;
        [StructuresField("neiProfile1")]
        public string neiProfile1;
        /// <summary>
        /// neiProfile2 is typed double, unlike the string neiProfile1, so the value bound under the
        /// neiProfile2 key must be numeric.
        /// </summary>
        [StructuresField("neiProfile2")]
        public double neiProfile2;
        [StructuresField("neiProfilesCreate")]
        public int neiProfilesCreate;
        [StructuresField("neiStartNumber1")]
        public int neiStartNumber1;
        [StructuresField("neiStartNumber2")]
        public int neiStartNumber2;
        /// <summary>
        /// The five neiUDA fields are strings bound under their own keys, separate from the
        /// neiName, neiClass and neiProfile values above.
        /// </summary>
        [StructuresField("neiUDAAssPos")]
        public string neiUDAAssPos;
        [StructuresField("neiUDAClass")]
        public string neiUDAClass;
        [StructuresField("neiUDAName")]
        public string neiUDAName;
        [StructuresField("neiUDAPartPos")]
        public string neiUDAPartPos;
        [StructuresField("neiUDAProfile")]
        public string neiUDAProfile;
        [StructuresField("levAttach")]
        public int levAttach;
        [StructuresField("levClass")]
        public int levClass;
        [StructuresField("levCreate")]
        public int levCreate;
        [StructuresField("levLength")]
        public double levLength;
        [StructuresField("levMaterial")]
        public string levMaterial;
        [StructuresField("levName")]
        public string levName;
        [StructuresField("levNameType")]
        public int levNameType;
        [StructuresField("levPrefix")]
        public string levPrefix;
        [StructuresField("levProfile")]
        public string levProfile;
        /// <summary>
        /// levRefer and levNameType are ints beside the string levUDA, so only whole-number values
        /// bind to them.
        /// </summary>
        [StructuresField("levRefer")]
        public int levRefer;
        [StructuresField("levStartNumber")]
        public int levStartNumber;
        [StructuresField("levUDA")]
        public string levUDA;
        [StructuresField("recCalculate")]
        public int recCalculate;
        [StructuresField("recClass")]
        public int recClass;
        /// <summary>
        /// recLength and recWidth are strings while recOffset is a double, so these two bind as
        /// text and are not checked as numbers here.
        /// </summary>
        [StructuresField("recLength")]
        public string recLength;
        [StructuresField("recMaterial")]
        public string recMaterial;
        [StructuresField("recName")]
        public string recName;
        [StructuresField("recOffset")]
        public double recOffset;
        [StructuresField("recPrefix")]
        public string recPrefix;
        [StructuresField("recStartNumber")]
        public int recStartNumber;
        [StructuresField("recWidth")]
        public string recWidth;
        /// <summary>
        /// Every Copy field is a string, including CopyNumberOfParts and CopyNumOfPartsMod, so
        /// counts stored under these keys arrive as text.
        /// </summary>
        [StructuresField("CopyAssGUID")]
        public string CopyAssGUID;
        [StructuresField("CopyAssPos")]
        public string CopyAssPos;
        [StructuresField("CopyNumberOfParts")]
        public string CopyNumberOfParts;
        [StructuresField("CopyNumOfPartsMod")]
        public string CopyNumOfPartsMod;
        [StructuresField("CopyPartGUID")]
        public string CopyPartGUID;
        [StructuresField("CopyPartPos")]
        public string CopyPartPos;
        /// <summary>
        /// The ten CopyUDA keys run from CopyUDA01 to CopyUDA10 with two-digit numbering. A new one
        /// would need both a field and a key string that follow the same pattern.
        /// </summary>
        [StructuresField("CopyUDA01")]
        public string CopyUDA01;
        [StructuresField("CopyUDA02")]
        public string CopyUDA02;
        [StructuresField("CopyUDA03")]
        public string CopyUDA03;
        [StructuresField("CopyUDA04")]
        public string CopyUDA04;
        [StructuresField("CopyUDA05")]
        public string CopyUDA05;
        [StructuresField("CopyUDA06")]
        public string CopyUDA06;
        [StructuresField("CopyUDA07")]
        public string CopyUDA07;
        [StructuresField("CopyUDA08")]
        public string CopyUDA08;
        [StructuresField("CopyUDA09")]
        public string CopyUDA09;
        [StructuresField("CopyUDA10")]
        public string CopyUDA10;
    }
}
