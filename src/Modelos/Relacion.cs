namespace Dalrazo.EFGen.Modelos
{
    public class Relacion : Restriccion
    {
        /// <summary>
        /// The primary key or index of the target table that this relation's columns refer to.
        /// </summary>
        public Restriccion RestriccionDestino { get; set; }
        public string AccionDeEliminado { get; set; }
        public bool UnoAUno { get; set; }
    }
}
