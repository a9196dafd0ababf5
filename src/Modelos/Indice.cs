/*
 * An index restriction; Unica makes its configuration end with IsUnique().
 */
namespace Dalrazo.EFGen.Modelos
{
    public class Indice : Restriccion
    {
        public bool Unica { get; set; }
    }
}
