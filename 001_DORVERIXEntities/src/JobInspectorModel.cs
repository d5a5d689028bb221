/*
 * Links an inspector to a job by id, with a separate Id key. All four properties are plain int
 * stores through the inherited SetProperty, and all are serialized.
 */
using Newtonsoft.Json;
namespace DORVERIX.Entities
{
    public class JobInspectorModel : BaseModel
    {
        /// <summary>
        /// JobInspectorId and Id are distinct fields: assigning one does not update the other, and
        /// all of them default to 0 until set.
        /// </summary>
        private int _jobinspectorid;
        private int _inspectorid;
        private int _jobno;
        private int _id;

        public int JobInspectorId
        {
            get
            {
                return _jobinspectorid;
            }
            set
            {
                SetProperty(ref _jobinspectorid, value);
            }
        }

        public int InspectorId
        {
            get
            {
                return _inspectorid;
            }
            set
            {
                SetProperty(ref _inspectorid, value);
            }
        }

        public int JobNo
        {
            get
            {
                return _jobno;
            }
            set
            {
                SetProperty(ref _jobno, value);
            }
        }

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                SetProperty(ref _id, value);
            }
        }
    }
}
