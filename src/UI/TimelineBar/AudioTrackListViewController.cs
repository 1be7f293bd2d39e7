using TelneMex.Audio;
using TelneMex.Models.AudioTrack;
using TelneMex.Presentations;
using TelneMex.UI.Common.LoopScrollView;
using TelneMex.Views.Track;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.UI.TimelineBar
{
    /// <summary>
    /// A list with a static row 0 and one row per audio track of the current presentation.
    /// </summary>
    public abstract class AudioTrackListViewController : LoopScrollViewController, ILoopScrollViewDataSource
    {
        [SerializeField] private LoopScrollRect _scrollRect;
        [SerializeField] private GameObject _staticViewCell;
        [SerializeField] private GameObject _audioCellTemplate;
        [SerializeField] private string _audioCellReuseIdentifier = "AudioTrack";

        protected override LoopScrollRect ScrollRect => _scrollRect;

        protected override ILoopScrollViewDataSource DataSource => this;

        protected AudioTracksData AudioTracks => Presentation.Current.AudioTracks;

        protected GameObject StaticViewCell => _staticViewCell;

        protected virtual void OnEnable()
        {
            AudioTracks.TrackWasAddedAction += DidAddAudioTrack;
            AudioTracks.TrackWasRemovedAction += DidRemoveAudioTrack;
            UpdateCellCount();
        }

        protected virtual void OnDisable()
        {
            AudioTracks.TrackWasAddedAction -= DidAddAudioTrack;
            AudioTracks.TrackWasRemovedAction -= DidRemoveAudioTrack;
        }

        protected virtual void UpdateCellCount()
        {
            var count = AudioTracks.Count + 1;
            if (ScrollRect.totalCount < 0 || ScrollRect.totalCount == count)
            {
                return;
            }
            ScrollRect.totalCount = count;
            ScrollRect.RefillCells();
            UpdateScroll();
        }

        protected virtual void DidAddAudioTrack(AudioTrack track)
        {
            UpdateCellCount();
        }

        protected virtual void DidRemoveAudioTrack(AudioTrack track, int index)
        {
            DidCellRemoved(index + 1);
        }

        public virtual ILoopScrollViewCell ProvideCell(LoopScrollViewController loopScroll, int index)
        {
            if (index == 0)
            {
                return _staticViewCell.GetComponent<ILoopScrollViewCell>();
            }
            var cell = loopScroll.DequeueReusableCell(_audioCellReuseIdentifier);
            if (cell == null)
            {
                cell = Instantiate(_audioCellTemplate).GetComponent<ILoopScrollViewCell>();
                InitializeCell(cell);
            }
            return cell;
        }

        public virtual void ProvideData(ILoopScrollViewCell sender, int index)
        {
            if (index > 0)
            {
                ((ITrackCell) sender).ReactiveTrack.Value = AudioTracks[index - 1];
            }
        }

        protected virtual void InitializeCell(ILoopScrollViewCell viewCell)
        {
        }
    }
}
