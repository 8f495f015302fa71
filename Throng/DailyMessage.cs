/*
 * Builds one daily message from an asset name and a pipe-separated metadata string, and decides
 * whether the message shows in the running build. The fields come in this order: message text or
 * resource key, tap action, target, status.
 */
using System;
using Arands.Core;

namespace Throng
{
    public class DailyMessage
    {
    	public string  			Name;
    	public string  			Message;
    	public MessageTapAction	Action;
    	public string  			Target;
    	public MessageStatus	Status;
    	
    	public bool IsVisibleInThisVersion
    	{
    		get
    		{
    			// Free or trial builds count as the free version; the free-only and full-only
    			// statuses are mutually exclusive, and Enabled shows in both.
    			return (Status == MessageStatus.Enabled) ||
    				   (Status == MessageStatus.EnabledInFreeVersion && 
    				   (MainMenuScreen.IsFreeVersion || Engine.Instance.IsTrialMode)) ||
    				   (Status == MessageStatus.EnabledInFullVersion &&
    				   (!MainMenuScreen.IsFreeVersion && !Engine.Instance.IsTrialMode));
    		}
    	}
    	
    	public DailyMessage(string assetName, string assetMeta)
    	{
    		Name = assetName;
    		
    		// The metadata needs at least four fields. With fewer, split[1..3] throws
    		// IndexOutOfRangeException.
    		string[] split = assetMeta.Split( new char[] {'|'});
    		
    		// A match in the resource table gives localized text. Without one, the raw first field
    		// is used as the message itself.
    		if (!Engine.Instance.Resources.TryGetString(split[0], out Message))
    		{
    			Message = split[0];	
    		}
    		
    		// Both enum parses ignore case and throw ArgumentException on a name that isn't a
    		// member.
    		Action = (MessageTapAction)Enum.Parse( typeof(MessageTapAction), split[1], true );
    		Target = split[2];
    		Status = (MessageStatus)Enum.Parse( typeof(MessageStatus), split[3] , true);
    		
    		
    	}
    }
}
