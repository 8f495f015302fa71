/*
 * Registers for three broadcast actions, compares the incoming action with the matching
 * FunboxUtils constants, and writes the action and its extras to the Android log under the
 * "MainActivity" tag; no state is kept between broadcasts.
 */
using Android.Content;

namespace Throng
{
	/// <summary>
	/// Listens for the payment screen's result broadcasts and only logs their extras; nothing in
	/// the game changes.
	/// </summary>
	[BroadcastReceiver]
	[IntentFilter(new string[]{"GET_RESULT_CODE_TRUE"})]
	[IntentFilter(new string[]{"SEND_ORDER_ID"})]
	[IntentFilter(new string[]{"FUN_BOX_RESULT_CODE"})]
	public class FunboxBroadcastReceiver : BroadcastReceiver
	{
	    public override void OnReceive (Context context, Intent intent)
	    {
	        string action = intent.Action;
	        
	        // The action is logged before any comparison, so every received broadcast leaves at
	        // least this entry.
	        Android.Util.Log.Info("MainActivity", "   ---     action:"+action);
	        
	        // The three actions are checked one by one; an action matching none of them is only
	        // logged.
	        if(FunboxUtils.GET_RESULT_CODE_TRUE == action){
	            // A missing "boolean" extra reads as false.
	            bool boolenString = intent.GetBooleanExtra("boolean", false);
	            // GetStringExtra gives null for an absent key, and string concatenation turns null
	            // into an empty string, so a missing extra is logged as a blank value rather than
	            // throwing.
	            string partnerId= intent.GetStringExtra(FunboxUtils.PARTNERID);
	            string productId = intent.GetStringExtra(FunboxUtils.PRODUCTID);
	            string resultCode = intent.GetStringExtra(FunboxUtils.RESULTCODE);
	            
	            Android.Util.Log.Info("MainActivity", "   ---     boolenString:"+boolenString);
	            Android.Util.Log.Info("MainActivity", "   ---     partnerId:"+partnerId);
	            Android.Util.Log.Info("MainActivity", "   ---     productId:"+productId);
	            Android.Util.Log.Info("MainActivity", "   ---     resultCode:"+resultCode);
	        }
	        
	        if(FunboxUtils.SEND_ORDER_ID == action){
	            string outTradeNo = intent.GetStringExtra(FunboxUtils.OUTTRADENO);
	            Android.Util.Log.Info("MainActivity", "   ---     outTradeNo:"+outTradeNo);
	            
	        }
	        // Reads the same partner, product and result extras as the first branch but not the
	        // boolean, and logs them in a different order.
	        if(FunboxUtils.FUN_BOX_RESULT_CODE == action){
	            string resultCode = intent.GetStringExtra(FunboxUtils.RESULTCODE);
	            string partnerId= intent.GetStringExtra(FunboxUtils.PARTNERID);
	            string productId = intent.GetStringExtra(FunboxUtils.PRODUCTID);
	            
	            Android.Util.Log.Info("MainActivity", "   ---     partnerId:"+partnerId);
	            Android.Util.Log.Info("MainActivity", "   ---     productId:"+productId);
	            Android.Util.Log.Info("MainActivity", "   ---     resultCode:"+resultCode);
	        }
	        
	    }
	    
	}
}
