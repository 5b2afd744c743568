/*
 * Groups image adjustment settings: forty float controls, several of them paired with a Lights
 * variant, then eight byte flags, pointers to lookup tables, a mask number and an enable switch.
 * Sequential layout with 4-byte packing fixes the field order in memory, so adding, removing or
 * reordering a field shifts every later offset.
 */
using System.Runtime.InteropServices;

namespace WELLEVIK {
[StructLayout(LayoutKind.Sequential, Pack = 4)]
public struct ImageParameters {

	public float Brightness;
	public float LightsBrightness;
	public float Microdetails;
	public float LightsMicrodetails;
	public float Contrast;
	public float Highlights;
	public float Gamma;
	public float HighlightProtection;
	public float ShadowProtection;
	public float HighlightDetails;
	public float Microcontrast;
	public float Black;
	public float Sharpening;
	public float MidtoneContrast;
	public float ColorSaturation;
	public float ColorLightsSaturation;
	public float ColorHue;
	public float ColorLightsHue;
	public float ColorRed;
	public float ColorLightsRed;
	public float ColorGreen;
	public float ColorLightsGreen;
	public float ColorBlue;
	public float ColorLightsBlue;
	public float ColorWarmth;
	public float ColorLightsWarmth;
	public float WhiteBalanceR;
	public float WhiteBalanceG;
	public float WhiteBalanceB;
	public float LightsWhiteBalanceR;
	public float LightsWhiteBalanceG;
	public float LightsWhiteBalanceB;
	public float NoiseReductionLuminance;
	public float NoiseReductionChrominance;
	public float UnsharpMaskIntensity;
	public float UnsharpMaskRadius;
	public float GaussianBlurIntensity;
	public float GaussianBlurRadius;
	public float VignetteAmount;
	public float VignetteMidpoint;

	/// <summary>
	/// The eight one-byte fields take 8 bytes in total. After the 40 floats (160 bytes), this puts
	/// the pointer fields at offset 168, a multiple of both 4 and 8.
	/// </summary>
	public byte Light;
	public byte Color;
	public byte NoiseReduction;
	public byte UnsharpMask;
	public byte GaussianBlur;
	public byte Original;
	public byte T1;
	public byte T2;

	/// <summary>
	/// The struct stores only addresses, so copying it copies the pointers and every copy shares
	/// the same tables.
	/// </summary>
	public unsafe float* BrightnessTable;
	public unsafe float* MicrodetailsTable;
	public unsafe float* MicrocontrastTable;
	public unsafe float* SaturationTable;
	public unsafe float* HueTable;
	public unsafe float* LightsBrightnessTable;
	public unsafe float* LightsMicrodetailsTable;
	public unsafe float* LightsSaturationTable;
	public unsafe float* LightsHueTable;
	public unsafe int* CurveTable;
	public unsafe int* CurveTableR;
	public unsafe int* CurveTableG;
	public unsafe int* CurveTableB;

	public int MaskNumber;
	public bool Enable;


}

}
