/*
 * Holds the job header details: job number, rig, client, inspector, job id and three equipment
 * colour strings. Every setter passes its backing field by reference to the inherited SetProperty,
 * so each change goes through that one method.
 */
using DORVERIX.Entities;

namespace LiftingGear_Windows.Models
{
    public class FetchDataDetails:BaseModel
    {
        string _job;
        string _rig;
        string _client;
        string _inspector;

        string _certifiedEquipmentColor;
        string _quarantinedEquipmentColor;
        string _rejectedEquipmentColor;
        int _JobId;

        public string JobNo
        {
           
            get { return _job; }
            set { SetProperty(ref _job, value); }
        }
        public string Rig
        {
          
            get { return _rig; }
            set { SetProperty(ref _rig, value); }
        }
        public string Client
        {
           
            get { return _client; }
            set { SetProperty(ref _client, value); }
        }
        public string Inspector
        {
           
            get { return _inspector; }
            set { SetProperty(ref _inspector, value); }
        }
        public string CertifiedEquipmentColor
        {
            get { return _certifiedEquipmentColor; }
            set { SetProperty(ref _certifiedEquipmentColor, value); }
        }
        public string QuarantinedEquipmentColor
        {
            get { return _quarantinedEquipmentColor; }
            set { SetProperty(ref _quarantinedEquipmentColor, value); }
        }
        public string RejectedEquipmentColor
        {
            get { return _rejectedEquipmentColor; }
            set { SetProperty(ref _rejectedEquipmentColor, value); }
        }
        public int JobId
        {
            get { return _JobId; }
            set { SetProperty(ref _JobId, value); }
        }
        /// <summary>
        /// Starts every text property as an empty string rather than null; JobId is not set here
        /// and keeps its default of 0.
        /// </summary>
        public FetchDataDetails()
        {
            JobNo = string.Empty;
            Rig = string.Empty;
            Client = string.Empty;
            Inspector = string.Empty;
            CertifiedEquipmentColor = string.Empty;
            QuarantinedEquipmentColor = string.Empty;
            RejectedEquipmentColor = string.Empty;
        }
    }
}
