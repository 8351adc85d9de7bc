/*
 * Answers cached screen questions used for UI layout. Each answer is worked out on its first call
 * and reused afterwards, so later screen changes are not read again.
 */
using System;
using UnityEngine;

public static class AspectRatioHelper
{
	public static readonly int padHeight = 1536;
	public static readonly int oldSchoolpadHeight = 768;
	public static readonly int phoneHeight = 640;
    public static readonly int phoneSixHeight = 750;
    public static readonly int phoneSixPlusHeight = 1080;
    /// <summary>
    /// 640/1536, about 0.4167.
    /// </summary>
    public static readonly float phonePadHeightRatio = (float)phoneHeight / (float)padHeight;
	public static readonly float iPadiPhoneArCutPoint = 1.35f;

	private static bool isArCalculated = false;
	//ar = genislik / yukseklik
	private static float ourAr = 1.0f;
	
	private static bool isIpadOldHeight = false;
	private static bool isIpadOldHeightChecked = false;

    private static bool isTabletOrHighResPhone = false;
    private static bool isTabletOrHighResPhoneChecked = false;

	private static bool isUIRootIphoneHeight = false;
	private static bool isUIRootIphoneHeightChecked = false;

    /// <summary>
    /// True only when the diagonal exceeds 6.2 inches and the screen height exceeds 750 pixels. Off
    /// Android the size helper returns 1.0, so the result there is false.
    /// </summary>
    public static bool IsTabletOrHighResPhone()
    {
        if (!isTabletOrHighResPhoneChecked)
        {
            double currentScreenSize = GetScreenSizeInches();
            Debug.Log("Android device screen size: " + currentScreenSize);
            if (currentScreenSize > 6.2 && Screen.height > phoneSixHeight)
            {
                isTabletOrHighResPhone = true;
            }
            else
            {
                isTabletOrHighResPhone = false;
            }
            isTabletOrHighResPhoneChecked = true;
        }
        return isTabletOrHighResPhone;
    }
	
	public static float GetAr()
	{


		if (!isArCalculated)
		{
			ourAr = (float)Screen.width / (float)Screen.height;
			isArCalculated = true;
		}

		return ourAr;


	}

	/// <summary>
	/// True only for a screen exactly 768 pixels high.
	/// </summary>
	public static bool IsIpadOld()
	{
		if(!isIpadOldHeightChecked)
		{
			isIpadOldHeight = (oldSchoolpadHeight == Screen.height);
	        isIpadOldHeightChecked = true;
		}


        return isIpadOldHeight;
		
	}

	/// <summary>
	/// True when the tagged camera's parent UIRoot has a manual height of 640. Until such a camera
	/// and root are found, the result stays false and is not cached, so later calls search again.
	/// </summary>
	public static bool IsUIRootIphoneHeight()
	{
	
		if  (!isUIRootIphoneHeightChecked)
		{
	    	GameObject targetCam= GameObject.FindGameObjectWithTag("SecondCamera");
			if (targetCam != null && targetCam.transform.parent.GetComponent<UIRoot>() != null)
			{
				if(targetCam.transform.parent.GetComponent<UIRoot>().manualHeight == phoneHeight)
				{
	        		isUIRootIphoneHeight = true;
				}
				isUIRootIphoneHeightChecked = true;
	    	}
		}


        return isUIRootIphoneHeight;
	}

    /// <summary>
    /// Computes the diagonal as the square root of the summed squared inch sides. For example,
    /// 1080×1920 at 480 dpi gives 2.25 and 4 inches, a diagonal of about 4.59.
    /// </summary>
    private static double GetScreenSizeInches()
    {
        double inches = 1.0;
        if (Application.platform == RuntimePlatform.Android)
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject metrics = new AndroidJavaObject("android.util.DisplayMetrics"))
                {
                    using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        using (AndroidJavaObject obj_WindowService = obj_Activity.Call<AndroidJavaObject>("getWindowManager"))
                        {
                            using (AndroidJavaObject display = obj_WindowService.Call<AndroidJavaObject>("getDefaultDisplay"))
                            {
                                display.Call("getMetrics", metrics);
                                // Both sides are divided by densityDpi, as in the example above.
                                int densityDpi = metrics.Get<int>("densityDpi");
                                int widthPixels = metrics.Get<int>("widthPixels");
                                int heightPixels = metrics.Get<int>("heightPixels");
                                double widthInch = (double)widthPixels / densityDpi;
                                double heightInch = (double)heightPixels / densityDpi;
                                double heightInch2Pow = heightInch * heightInch;
                                double widthInch2Pow = widthInch * widthInch;
                                inches = Math.Sqrt(heightInch2Pow + widthInch2Pow);
                            }
                        }
                    }
                }
            }
        }
        return inches;
    }
}
