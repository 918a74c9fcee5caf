/*
 * Decides whether a run must first confirm the server is reachable, then hands control to
 * FGCManager.Run. The CLEAR, DECODE, ENCODE and NULL modes go straight through. Any other mode,
 * when a network is present, checks the server first. If the server is down, it returns 104, or
 * takes the subscription maintenance path.
 */
using System.Windows.Forms;
using System.Net.NetworkInformation;
using FgcManagerX;


namespace FgwCloud
{
	public class FGCMain
	{
		public int Run(FgcManagerX.FGCManager fgcMgr)
		{
			bool bIsUnLock = true;

			//サーバ通信を行うか確認
			switch (fgcMgr.fgcInfo.nApi)
			{
				case FGCParamInfo.MODE_CLEAR:
				case FGCParamInfo.MODE_DECODE:
				case FGCParamInfo.MODE_ENCODE:
				case FGCParamInfo.MODE_NULL:
					break;

				default:
                    {
                        // With no network at all, the server check is skipped and fgcMgr.Run()
                        // still executes.
                        if (NetworkInterface.GetIsNetworkAvailable())
                        {
                            //完了メッセージ情報使用禁止
                            if (FGCParamInfo.MODE_PRINT == fgcMgr.fgcInfo.nApi
                                 || FGCParamInfo.MODE_UPDATE == fgcMgr.fgcInfo.nApi || FGCParamInfo.MODE_CHKINFO == fgcMgr.fgcInfo.nApi
                                 || FGCParamInfo.MODE_POPUPURL == fgcMgr.fgcInfo.nApi
                                 || FGCParamInfo.MODE_POPUPURL_NOCHK == fgcMgr.fgcInfo.nApi)
                            {
                                // These five modes pass false to IsServerRunning; every other
                                // checked mode passes true.
                                bIsUnLock = false;
                            }

							if (!FGCServerConditionUtil.IsServerRunning(bIsUnLock))
                            {
								if (FGCParamInfo.MODE_SUBSCRIPTIONINFO == fgcMgr.fgcInfo.nApi
									&& FGCFgwModuleUtil.IsSubscription())
								{
									return fgcMgr.RunOfMaintenance_Subscription();
								}
								else
								{
									return 104;
								}
							}
                        }
                        break;
                    }                
            }

			//API処理開始
			return fgcMgr.Run();
		}
	}
}
