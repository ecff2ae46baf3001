/*
 * Describes the JSON the service returns, one type for a nag message and one for each listed app;
 * each DataMember takes its property name as its JSON key.
 */
using System.Runtime.Serialization;

namespace NagMessageContract
{
	[DataContract]
	public class GetNagMessageResponse
	{
		[DataMember]
		public string Message
		{
			get;
			set;
		}
		
		[DataMember]
		public string Url
		{
			get;
			set;
		}	
	}
	
	[DataContract]
	public class AppInfo
	{
		[DataMember]
		public string Name
		{
			get;
			set;
		}
		
		[DataMember]
		public string Description
		{
			get;
			set;
		}
		
		[DataMember]
		public string Url
		{
			get;
			set;
		}
		
		[DataMember]
		public byte[] Icon
		{
			get;
			set;
		}
	}
}
