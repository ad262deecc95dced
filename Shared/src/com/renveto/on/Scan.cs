/*
 * Opens a continuous ZXing barcode scanner once BaseActivity.SetCamera reports true, then hands
 * the first scanned text to the caller's callback. When SetCamera reports false, the callback gets
 * an empty string instead. Scanner labels are in Chinese or English, chosen by
 * Language.CurrentLanguage.
 */
using System;
using Android.Graphics;
using Shared;
using ZXing.Mobile;

namespace com.renveto.on
{
    public static class Scan
    {
        public static void OpenScan(Action<string> action)
        {
            ((Shared.Application.Activity as BaseActivity)).SetCamera((obj) =>
            {
                if (obj)
                {

                    ZXing.Mobile.MobileBarcodeScanner scanner = new ZXing.Mobile.MobileBarcodeScanner()
                    {
                        UseCustomOverlay = false,
                        FlashButtonText = "",
                        CancelButtonText = Language.CurrentLanguage == "Chinese" ? "取消" : "Cancel",
                        TopText = Language.CurrentLanguage == "Chinese" ? "请将条形码对准方框内" : "Please align the bar code in the scan box",
                        BottomText = ""
                    };
                    MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();
                    options.DelayBetweenContinuousScans = 3000;
                    scanner.ScanContinuously(options, (obj2) =>
                    {
                        // The scanner is cancelled inside its own result handler, so continuous
                        // scanning stops before the first result is handed to the callback.
                        scanner.Cancel();
                        action?.Invoke(obj2.Text);
                    });
                }
                else
                {
                    action?.Invoke("");
                }
            });
        }
    }
}
