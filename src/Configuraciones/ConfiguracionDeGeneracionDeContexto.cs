/*
 * Adds a third string setting, a class name, to the inherited namespace and path.
 */
namespace Dalrazo.EFGen.Configuraciones
{
    public class ConfiguracionDeGeneracionDeContexto : ConfiguracionDeGeneracion
    {
        public string NombreDeClase { get; set; }
    }
}
