/*
 * Restriccion used as a table's key in Tabla.Clave; it adds no members.
 */
namespace Dalrazo.EFGen.Modelos
{
    public class Clave : Restriccion
    {
    }
}
