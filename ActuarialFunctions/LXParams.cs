/*
 * Stores a fixed set of table-selection parameters and turns them into one string key through
 * hash().
 */
namespace ActuarialFunctions
{
    internal class LXParams
    {
        private double Sexe;
        private string NomQx;
        private int AgeMove;
        private double Load;
        private bool Projection;
        private string ProjectionScale;
        private int ProjectionBaseYear;
        private int AnEval;
        private int AgeEval;

        public LXParams(double Sexe, string NomQx, int AgeMove, double Load, bool Projection, string ProjectionScale, int ProjectionBaseYear, int AnEval, int AgeEval)
        {
            this.Sexe = Sexe;
            this.NomQx = NomQx;
            this.AgeMove = AgeMove;
            this.Load = Load;
            this.Projection = Projection;
            this.ProjectionScale = ProjectionScale;
            this.ProjectionBaseYear = ProjectionBaseYear;
            this.AnEval = AnEval;
            this.AgeEval = AgeEval;
        }

        /// <summary>
        /// The key joins each field's default ToString text in declaration order with no separator,
        /// so doubles follow the current culture, and any change to field order or formatting
        /// changes every key.
        /// </summary>
        public string hash()
        {
            return Sexe.ToString() + NomQx + AgeMove.ToString() + Load.ToString() + Projection.ToString() +
                ProjectionScale + ProjectionBaseYear.ToString() + AnEval.ToString() + AgeEval.ToString();
        }

    }
}
