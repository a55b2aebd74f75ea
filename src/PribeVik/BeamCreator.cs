/*
 * Creates a beam in the Tekla model between two points, filled from the unlisted-part settings in
 * the parameters, and keeps the sheet unfolder it came from plus that unfolder's parent as its
 * owner.
 */
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;

class BeamCreator
{
    private SheetUnfolder _source;
    private SheetUnfolder _owner;
    private Beam _createdBeam;
    public BeamCreator(Point startPoint, Point endPoint, SheetUnfolder source, UnfoldParameters parameters)
    {
        Source = source;
        // Reading Parent needs a non-null source, or construction fails here.
        Owner = source.Parent;

        _createdBeam = new Beam();
        // The beam gets Tekla's boolean operative class.
        _createdBeam.Class = BooleanPart.BooleanOperativeClassName;
        _createdBeam.Profile.ProfileString = parameters.UnlistedProfile;
        _createdBeam.PartNumber.Prefix = parameters.UnlistedPrefix;
        _createdBeam.PartNumber.StartNumber = parameters.UnlistedStartNumber;
        _createdBeam.Name = parameters.UnlistedName;
        _createdBeam.Material.MaterialString = parameters.UnlistedMaterial;
        // New Point objects are built, so later changes to the caller's points do not alter the
        // beam.
        _createdBeam.StartPoint = new Point(startPoint);
        _createdBeam.EndPoint = new Point(endPoint);
        // The beam is inserted inside the constructor, so creating a BeamCreator already adds it
        // to the model.
        _createdBeam.Insert();
    }
    public SheetUnfolder Source
    {
        get { return _source; }
        private set { _source = value; }
    }
    public SheetUnfolder Owner
    {
        get { return _owner; }
        private set { _owner = value; }
    }
    public Beam CreatedBeam
    {
        get { return _createdBeam; }
        private set { _createdBeam = value; }
    }
}
