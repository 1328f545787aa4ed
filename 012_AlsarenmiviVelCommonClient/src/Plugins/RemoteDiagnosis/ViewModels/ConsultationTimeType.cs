/*
 * Holds a flag and a description string, both set by the constructor and changeable afterward; no
 * logic here reads them.
 */
namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
	public class ConsultationTimeType
	{
		public bool IsCreateTime { get; set; }

		public string Description { get; set; }

		public ConsultationTimeType(bool isCreateTime, string description)
		{
			IsCreateTime = isCreateTime;
			Description = description;
		}
	}


}
