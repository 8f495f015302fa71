/*
 * Builds a payment order Intent and launches it as an activity that returns a result.
 * SteOrderMessage copies nine strings into the intent as extras and logs some of them. Start sets
 * the action to ACTION_NAME, adds the MultipleTask flag and launches it for a result. The
 * remaining constants name the keys used to read the result.
 */
using Android.App;
using Android.Content;
using Android.Util;

namespace Throng
{
	public static class FunboxUtils
	{
		public static readonly string ACTION_NAME = "com.example.payment.activity.PaymentWindowActivity";
		
		public static readonly string GET_RESULT_CODE_TRUE = "GET_RESULT_CODE_TRUE";
		
		public static readonly string FUN_BOX_RESULT_CODE = "FUN_BOX_RESULT_CODE";
		
		public static readonly string SEND_ORDER_ID = "SEND_ORDER_ID";
		
		public static readonly string PARTNERID = "partnerId";
		
		public static readonly string PRODUCTID = "productId";
		
		public static readonly string OUTTRADENO = "outTradeNo";
		
		public static readonly string RESULTCODE = "resultCode";
		
		/// <summary>
		/// The extra keys here are written as literals. They must match what the receiving activity
		/// reads, whatever the constants below hold.
		/// </summary>
		public static Intent SteOrderMessage(string partnerId, string productId, string subject, string total_fee,
			string gameName, string productName, string body, string partnerOrderId, string notifyUrl)
		{
			Intent intent = new Intent();
			intent.PutExtra("partnerId", partnerId);
			intent.PutExtra("productId", productId);
			intent.PutExtra("subject", subject);
			intent.PutExtra("total_fee", total_fee);
			intent.PutExtra("gameName", gameName);
			intent.PutExtra("productName", productName);
			intent.PutExtra("body", body);
			intent.PutExtra("partnerOrderId", partnerOrderId);
			intent.PutExtra("notifyUrl", notifyUrl);
			
			Log.Info("MainActivity","---------partnerId="+partnerId+
			"productId="+productId+"subject="+subject+"total_fee="+total_fee+
			"gameName="+gameName+"productName="+productName);
			
			return intent;
		}
		
	    public static void Start(Activity activity,Intent intent)
	    {
	        intent.SetAction(ACTION_NAME);
			intent.AddFlags(ActivityFlags.MultipleTask);
	        // Request code 5 comes back with the result in the caller's OnActivityResult, so the
	        // handler must check for that same value.
	        activity.StartActivityForResult(intent, 5);
	    }
	}
}
