namespace Dalrazo.LineaDeComandos
{
    /// <summary>
    /// Definition of one "-nombre valor" argument, built by chaining its calls.
    /// </summary>
    public class Argumento
    {
        public string Nombre { get; private set; }
        public bool EsOpcional { get; private set; }
        public object ValorPorDefecto { get; private set; }
        public string Texto { get; private set; }

        public Argumento(string p_nombre)
        {
            Nombre = p_nombre;
        }

        public Argumento Opcional()
        {
            EsOpcional = true;
            return this;
        }

        /// <summary>
        /// Value taken when an optional argument is absent.
        /// </summary>
        public Argumento Valor(object p_valor)
        {
            ValorPorDefecto = p_valor;
            return this;
        }

        public Argumento Descripcion(string p_texto)
        {
            Texto = p_texto;
            return this;
        }
    }
}
