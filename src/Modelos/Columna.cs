/*
 * A table column with its type details, read by the entity and configuration writers.
 */
namespace Dalrazo.EFGen.Modelos
{
    public class Columna
    {
        public Tabla Tabla { get; set; }
        public string Nombre { get; set; }
        public string Tipo { get; set; }
        public int Longitud { get; set; }
        public int? Precision { get; set; }
        public int? Escala { get; set; }
        public bool Nullable { get; set; }
        public string ValorPorDefecto { get; set; }
        /// <summary>
        /// Hidden columns are left out of both generated files.
        /// </summary>
        public bool Oculta { get; set; }
    }
}
