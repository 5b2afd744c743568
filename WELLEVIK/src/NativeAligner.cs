/*
 * Holds image dimensions and a Left/Right/Top/Bottom rectangle, plus private pointers, averages
 * and a core count for two images.
 */
namespace WELLEVIK {
public struct NativeAligner {

	public int Width;
	public int Height;
	public int Left;
	public int Right;
	public int Top;
	public int Bottom;

    private unsafe BufferC* _Image1;
    private unsafe BufferC* _Image2;
    private float Average1;
    private float Average2;
    private int _Cores;

}
}
