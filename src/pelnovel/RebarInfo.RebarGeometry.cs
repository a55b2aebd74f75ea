namespace pelnovel
{
    public partial class RebarInfo
    {
        public partial class RebarGeometry
        {
            private void SetDiameter(Tekla.Structures.Model.Reinforcement reinforcement)
            {
                RebarSize = reinforcement.Size;
            }
        }
    }
}
