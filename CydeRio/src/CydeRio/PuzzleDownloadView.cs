/*
 * Downloads the full image and the preview image for each puzzle in a list, showing a progress
 * bar, the current puzzle name, a count and a cancel button. DownloadPuzzles shows an info message
 * instead when there is nothing to download; otherwise it runs DownloadPuzzleCoroutine, which
 * waits for one image at a time through ImageManager. ImageManager's progress and finish callbacks
 * update the shared fields _downloadCount and _downloadError. The outer loop reads those fields
 * after each image to stop on cancel or error.
 */
using SolbeVan.Fenvitia.Helpa.Helpers;
using ProtoDataModel;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CydeRio
{
    public class PuzzleDownloadView : ViewBase
    {
        [SerializeField]
        private Image _loadingBarImage;

        [SerializeField]
        private Text _progressText;

        [SerializeField]
        private Text _currentPuzzleText;

        [SerializeField]
        private Button _cancelButton;

        /// <summary>
        /// Set by OnCancel but read by the loop only after an image download finishes, so the
        /// running download completes before the loop stops.
        /// </summary>
        private bool _cancel;

        private string _downloadError;

        /// <summary>
        /// Count of images finished without error; divided by _downloadImages, which is two per
        /// puzzle, it drives the bar.
        /// </summary>
        private float _downloadCount;

        private float _downloadImages;

        public override void Initialize()
        {
            base.Initialize();

            MainMenu.Connect(_cancelButton, OnCancel, true);
        }

        public void OnCancel()
        {
            _cancelButton.gameObject.SetActive(false);
            _cancel = true;
        }

        private void SetVisible(bool visible)
        {
            SetVisibleWithScale(visible, Vector2.zero, Vector2.one);
        }

        public void DownloadPuzzles()
        {
            List<PuzzleMessage> puzzlesForDownload = DownloadManager.GetDownloadablePuzzles();
            DownloadPuzzles(puzzlesForDownload);
        }

        public void DownloadPuzzles(List<PuzzleMessage> puzzles)
        {
            if (puzzles == null || puzzles.Count == 0)
            {
                string message = InternationalizationManager.GetString("puzzle_download_message_all_downloaded");
                MainMenu.Instance.MessageView.ShowInfo(message);
            }
            else
            {
                _cancelButton.gameObject.SetActive(true);
                SetVisible(true);
                StartCoroutine(DownloadPuzzleCoroutine(puzzles));
            }
        }

        /// <summary>
        /// Per puzzle, the full image comes first and the preview follows only if it succeeded. An
        /// error shows the no-internet message and ends the loop. The view hides after the loop
        /// however it ends.
        /// </summary>
        private IEnumerator DownloadPuzzleCoroutine(List<PuzzleMessage> puzzles)
        {
            int count = 1;
            int totalPuzzles = puzzles.Count;
            _downloadCount = 0;
            _downloadImages = totalPuzzles * 2;
            _cancel = false;
            _downloadError = null;

            foreach (PuzzleMessage puzzle in puzzles)
            {
                _currentPuzzleText.text = PuzzleContainer.GetStringFromLocalizedStringMessages(puzzle.names);
                _progressText.text = count + " / " + totalPuzzles;

                yield return StartCoroutine(DownloadPuzzleCoroutine(puzzle, ImageCacheType.Puzzle));

                if (_cancel)
                {
                    break;
                }

                if (string.IsNullOrEmpty(_downloadError))
                {
                    yield return StartCoroutine(DownloadPuzzleCoroutine(puzzle, ImageCacheType.Preview));
                }

                if (_cancel)
                {
                    break;
                }

                if (!string.IsNullOrEmpty(_downloadError))
                {
                    string message = InternationalizationManager.GetString("communication_error_no_internet_connection");
                    MainMenu.Instance.MessageView.ShowInfo(message);
                    break;
                }

                count++;
            }

            SetVisible(false);
        }

        private IEnumerator DownloadPuzzleCoroutine(PuzzleMessage puzzle, ImageCacheType imageCacheType)
        {
            PuzzleContainer puzzleContainer = new PuzzleContainer(puzzle);

            // Cached images yield break without any callback, so they change neither
            // _downloadCount nor _downloadError.
            if (ImageManager.Instance.IsTextureInCache(puzzleContainer, imageCacheType))
            {
                yield break;
            }

            yield return StartCoroutine(ImageManager.Instance.DownloadImage(puzzleContainer, imageCacheType, UpdateLoadingBarProgress, OnDownloadingFinished));
        }

        private void UpdateLoadingBarProgress(int percent)
        {
            // Worked: 3 puzzles give _downloadImages 6. With 2 images done and the third at 50
            // percent, progress is (2+0.5)/6 ≈ 0.42, a bar width of about 292 of 700.
            float downloadProgress = percent / 100f;
            float newPercentValue = _downloadCount;
            newPercentValue += downloadProgress;
            float progress = newPercentValue / _downloadImages;

            _loadingBarImage.SetSizeDeltaWidth(700f * progress);
        }

        /// <summary>
        /// Called for each downloaded image; a success counts the image and redraws the bar at its
        /// new whole-image total. This view keeps no reference to the texture, so it is destroyed
        /// here.
        /// </summary>
        private void OnDownloadingFinished(string error, PuzzleContainer container, Texture2D texture)
        {
            _downloadError = error;

            if (string.IsNullOrEmpty(_downloadError))
            {
                _downloadCount++;
                UpdateLoadingBarProgress(0);
            }

            if (texture != null)
            {
                Destroy(texture);
            }
        }
    }
}
