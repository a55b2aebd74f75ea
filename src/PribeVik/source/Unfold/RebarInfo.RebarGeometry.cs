namespace pelnovel
{
    public partial class RebarInfo
    {
        // RebarInfo.cs calls these unqualified (an extension method would need "this.").
        private Segment First()
        {
            return this[0];
        }

        private Segment Last()
        {
            return this[Count - 1];
        }

        public partial class RebarGeometry
        {
            private void SetDiameter(Tekla.Structures.Model.Reinforcement reinforcement)
            {
                RebarSize = reinforcement.Size;
            }
        }
    }
}
