/*
 * Groups a collection's attachments into base, additional, optional and block slots and tracks
 * which one is selected. SetAttachment fills every slot and raises AttachmentsAttached. If the
 * current selection is not among the usable attachments, it then moves the selection to the first
 * usable one, which raises SelectedAttachmentChanged. The selection and all derived values are
 * XmlIgnore, so only the slots survive XML serialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Welbetor.LS.ICM.Models.ModelData.Schema;


namespace Welbetor.LS.ICM.Model.Models
{
    [Serializable()]
    public class CollectionAttachmentProvider : IDisposable
    {
        /// <summary>
        /// Handlers are excluded from binary serialization, so after deserialization or Dispose the
        /// events may be null and are raised with a null check.
        /// </summary>
        [field: NonSerialized()]
        public event EventHandler AttachmentsAttached = delegate { };

        [field: NonSerialized()]
        public event EventHandler SelectedAttachmentChanged = delegate { };

        /// <summary>
        /// Assigning a slot directly skips SetAttachment, so no event is raised and the selection
        /// is not revalidated.
        /// </summary>
        public CollectionAttachment Attachment { get; set; }
        public AdditionalAttachment AdditionalAttachment { get; set; }
        public CollectionAttachment OptionalAttachment { get; set; }
        public CollectionAttachment BlockAttachment { get; set; }

        private CollectionAttachment _selectedAttachment;

        [XmlIgnore]
        public CollectionAttachment SelectedAttachment
        {
            get { return this._selectedAttachment; }
            // Raises the event on every assignment, including when the same value is assigned
            // again.
            set
            {
                this._selectedAttachment = value;
                SelectedAttachmentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [XmlIgnore]
        public EHandlingSampleContainerType SelectedContainerType
        {
            get
            {
                if (this.SelectedAttachment is null) return default(EHandlingSampleContainerType);

                return this.SelectedAttachment.UsableContainerTypeList.FirstOrDefault().AsBase();
            }
        }

        [XmlIgnore]
        public IEnumerable<EHandlingSampleContainerType> SelectedUsableContainerTypeList
        {
            get
            {
                // With no selection, callers get one default container type rather than an empty
                // sequence.
                if (this.SelectedAttachment is null) return new EHandlingSampleContainerType[1];

                // The block list wins only when the selection offers several types and the block
                // list is non-empty: a selection with three types and a block with two yields the
                // block's two.
                if (this.SelectedAttachment.UsableContainerTypeList.Count == 1 || !(this.BlockAttachment?.UsableContainerTypeList?.Any() ?? false)) return this.SelectedAttachment.UsableContainerTypeList;

                return this.BlockAttachment.UsableContainerTypeList;
            }
        }

        [XmlIgnore]
        public List<HolderInfo> HolderInfoList
        {
            get
            {
                // Additional outranks block, which outranks the selection; the result is null only
                // when all three are absent.
                if (this.AdditionalAttachment != null) return this.AdditionalAttachment.HolderInfoList;
                if (this.BlockAttachment != null) return this.BlockAttachment.HolderInfoList;
                if (this.SelectedAttachment != null) return this.SelectedAttachment.HolderInfoList;
                return null;
            }
        }

        [XmlIgnore]
        public IEnumerable<CollectionAttachment> UsableAttachmentList
        {
            get
            {
                // Base precedes optional, so the fallback in SetAttachment prefers the base
                // attachment.
                return new CollectionAttachment[] { Attachment, OptionalAttachment }.Where(x => x != null);
            }
        }

        [XmlIgnore]
        public string ContainerWarningMessage { get; set; }

        public void SetAttachment(CollectionAttachment parameterAttachment, AdditionalAttachment parameterAdditionalAttachment, CollectionAttachment prameterOptionalAttachment, CollectionAttachment parameterBlockAttachment, string warningMessage)
        {
            this.Attachment = parameterAttachment;
            this.AdditionalAttachment = parameterAdditionalAttachment;
            this.OptionalAttachment = prameterOptionalAttachment;
            this.BlockAttachment = parameterBlockAttachment;
            this.ContainerWarningMessage = warningMessage;

            // Handlers run before revalidation and still see the previous selection.
            this.AttachmentsAttached?.Invoke(this, EventArgs.Empty);

            // A null selection is never contained because nulls are filtered out, so it is
            // reassigned and the change event fires even when null stays null.
            if (!this.UsableAttachmentList.Contains(this.SelectedAttachment))
                this.SelectedAttachment = this.UsableAttachmentList?.FirstOrDefault();
        }


        public override string ToString()
        {
            // The base and optional parts contribute nothing when they are absent.
            return "Base:" + this.Attachment?.ToString() + " Additional:" + (this.AdditionalAttachment is null ? "" : this.AdditionalAttachment.ToString()) + " Optional:" + this.OptionalAttachment?.ToString();
        }

        public void Dispose()
        {
            // Clearing the handlers detaches subscribers, and the null-conditional invokes keep
            // later SetAttachment and selection calls working.
            this.AttachmentsAttached = null;
            this.SelectedAttachmentChanged = null;

            this.Attachment = null;
            this.AdditionalAttachment = null;
            this.OptionalAttachment = null;
            this.BlockAttachment = null;

        }
    }
}
