// an error code with its own message (TemplateObjet.API).
namespace TemplateObjet.API
{
    public class UEG_Error
    {
        public readonly int Code;
        public readonly string Message;

        public UEG_Error(int Code, string Message)
        {
            this.Code = Code;
            this.Message = Message;
        }
    }
}
