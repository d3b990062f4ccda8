/*
 * Status codes held as instance fields: OK, false, and no server response.
 */
namespace DORMETRO.DigitalFrame.Photos {
	public class ErrorMsg
	{
		
		public ErrorMsg()
		{
		}
		
		public int  MSG_OK=0;
		public int MSG_FALSE=1;	
		public int MSG_SERVER_NO_RESPONSE =2;	

	}
}
