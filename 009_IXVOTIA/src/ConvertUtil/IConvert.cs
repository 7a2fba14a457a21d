/*
 * The contract for converters: set the target format code, then call Output to write the file.
 */
namespace IXVOTIA.ConvertUtil
{
    public interface IConvert
    {
        void SetImageOption(int imageFormat);

        bool Output(TransParam param);
    }
}
