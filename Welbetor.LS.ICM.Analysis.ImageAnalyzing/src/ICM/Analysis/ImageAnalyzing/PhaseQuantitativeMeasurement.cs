/*
 * Thin front end over ImageProcessor for phase measurement runs. Every public method takes a
 * YCVImage stack, has the processor convert it with ConvertYCVImageToIImageData, and passes the
 * converted data, its numeric settings and fileName to one matching processor routine. No method
 * returns a value, so whatever each routine produces stays with the processor and the fileName it
 * receives. All calls on one instance share the single processor held in the field.
 */
using Welbetor.LS.ICM.Analysis.ImageProcessing;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;

namespace Welbetor.LS.ICM.Analysis.ImageAnalyzing
{
    public class PhaseQuantitativeMeasurement
    {
        /// <summary>
        /// Created once per instance and reused by every Exec method, so all calls on one instance
        /// go through this same processor object.
        /// </summary>
        ImageProcessor pro = new ImageProcessor();

        public void ExecDiff(ImageStack<YCVImage> stack, string fileName)
        {
            // Only the converted stack and fileName are passed here; there is no step size or
            // filter setting.
            pro.Diff(pro.ConvertYCVImageToIImageData(stack), fileName);
        }

        public void Exec_Adridged_EvenBC(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_TIEFilter_EvenBC(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void Exec_Adridged_Ap(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_TIEFileter_Ap(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void Exec_MDFilter(ImageStack<YCVImage> stack, double deltaZ, double alpha, int highPassFiler, string fileName)
        {
            // alpha is forwarded between deltaZ and the high-pass value, which is the order the
            // processor routine takes.
            pro.QPM_MBFiler(pro.ConvertYCVImageToIImageData(stack), deltaZ, alpha, highPassFiler, fileName);
        }

        public void Exec_Full_Ap(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_Full_Ap(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void Exec_Full_EvenBC(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_Full_EvenBC(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void Exec4THOrder(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_4THOrder(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void ExecHighOrder(ImageStack<YCVImage> stack, int order, int centerZ, double deltaZ, int highPassParameter, string fileName)
        {
            // order and centerZ are forwarded unchanged ahead of deltaZ, and this method does no
            // range check on them.
            pro.QPM_HighOrder(pro.ConvertYCVImageToIImageData(stack), order, centerZ, deltaZ, highPassParameter, fileName);
        }

        public void Exec_DCT_Adridged_Ap(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, string fileName)
        {
            pro.QPM_DCT_Adridged_Ap(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName);
        }

        public void Exec_CEfect_Adridged_EvenBC(ImageStack<YCVImage> stack, double deltaZ, int highPassParameter, int iteration, string fileName)
        {
            // The processor routine takes iteration last, after fileName, so the arguments here
            // are in a different order from this method's own signature.
            pro.QPM_CEffect_Adridged_EvenBC(pro.ConvertYCVImageToIImageData(stack), deltaZ, highPassParameter, fileName, iteration);
        }

        public void Exec_LocalPhase_Adridged_EvebBC(ImageStack<YCVImage> stack, double deltaZ, double alpha, string fileName)
        {
            // This routine gets alpha but no high-pass setting.
            pro.QPM_LocalPhase_Adridged_EvenBC(pro.ConvertYCVImageToIImageData(stack), deltaZ, alpha, fileName);
        }
    }
}
