/*
 * Edits Steam Workshop publishing details for the mod being edited, and starts either a first
 * upload or an update of an existing workshop item. OpenWindow loads title, description, thumbnail
 * and workshop id from the mod's MainModule. The end-edit handlers write changes straight back
 * into that same module object. A tab flag chooses which inputs and which action button are shown.
 * The window listens to SteamWorkshopManager's uploaded and updated events for its whole lifetime,
 * and on either one shows a message whose confirm closes the window.
 */
using SFB;
using Steamworks;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UiPublicToWorkshopWindow : UiEditorPopUpWindow {
  public Color SelectedColor;
  public Color NotSelectedColor;
  public Button UiUploadTabButton;
  public Button UiUpdateTabButton;
  public RectTransform UploadInputHolder;
  public RectTransform UpdateInputHolder;
  public Button UploadButton;
  public Button UpdateButton;

  public TMP_InputField TitleInputField;
  public TMP_InputField DescriptionInputField;
  public TMP_InputField ThumbnailUrlInputField;
  public TMP_InputField IdInputField;

  /// <summary>
  /// True selects upload mode and false selects update mode; RefreshUi derives both tab colours and
  /// every visible control from this flag alone.
  /// </summary>
  private bool _uploadTabActive;
  /// <summary>
  /// Set by InitUi; the end-edit handlers and BrowseButtonClick write into it, so they rely on
  /// InitUi having run first.
  /// </summary>
  private MainModule _currentMainModule;

  private void Awake() {
    StaticTagFinder.SteamWorkshopManager.OnScenarioUploaded += OnScenarioUploadedHandler;
    StaticTagFinder.SteamWorkshopManager.OnScenarioUpdated += OnScenarioUpdatedHandler;
  }

  /// <summary>
  /// Unsubscribes the same handlers Awake added, so the manager holds no reference to a destroyed
  /// window.
  /// </summary>
  private void OnDestroy() {
    StaticTagFinder.SteamWorkshopManager.OnScenarioUploaded -= OnScenarioUploadedHandler;
    StaticTagFinder.SteamWorkshopManager.OnScenarioUpdated -= OnScenarioUpdatedHandler;
  }

  private void OnScenarioUploadedHandler(PublishedFileId_t publishedFileId_T) {
    ShowCloseOnOkWindowWithText("Scenario has been successfully uploaded");
  }

  private void OnScenarioUpdatedHandler(PublishedFileId_t publishedFileId_T) {
    ShowCloseOnOkWindowWithText("Scenario has been successfully updated");
  }

  private void ShowCloseOnOkWindowWithText(string text) {
    // The decision window's callback closes this window, so either success message also ends the
    // publish flow.
    StaticTagFinder.UiWindowDecision.Init(() => { CloseWindow(); }, text, null, null, true, true, false);
  }

  public void OpenWindow() {
    // Every opening starts on the upload tab, whatever tab was active when the window was last
    // closed.
    _uploadTabActive = true;

    InitUi();
    RefreshUi();
    InitScreenBlock();
    gameObject.SetActive(true);
  }

  public void InitUi() {
    _currentMainModule = EditorSTF.ModData.MainModule;

    TitleInputField.text = _currentMainModule.ScenarioTitle;
    DescriptionInputField.text = _currentMainModule.ModDescription;
    ThumbnailUrlInputField.text = _currentMainModule.ThumbnailURL;
    // The id is shown as text only; edits to it are never stored back, and UpdateButtonClick reads
    // the text directly.
    IdInputField.text = _currentMainModule.SteamWorkshopUID.ToString();
  }

  public void OnTitleInputFieldEndEdit(string input) {
    _currentMainModule.ScenarioTitle = input;
  }

  public void OnDescriptionInputFieldEndEdit(string input) {
    _currentMainModule.ModDescription = input;
  }

  public void OnThumbnailUrlInputFieldEndEdit(string input) {
    _currentMainModule.ThumbnailURL = input;
  }

  public void UploadTabButtonClick() {
    // Refreshes only when the mode actually changes; clicking the active tab does nothing.
    if (!_uploadTabActive) {
      _uploadTabActive = true;
      RefreshUi();
    }
  }

  public void UpdateTabButtonClick() {
    if (_uploadTabActive) {
      _uploadTabActive = false;
      RefreshUi();
    }
  }

  public void BrowseButtonClick() {
    var imageFileTypes = new[] { new ExtensionFilter("Image Files", "jpg", "png", "gif") };
    string[] filenames = StandaloneFileBrowser.OpenFilePanel("Select preview image (< 1Mb)", string.Empty, imageFileTypes, false);
    // A cancelled dialog gives null or an empty array, and then the current thumbnail text is
    // kept; only the first file is used because multiselect is off.
    var filename = filenames != null && filenames.Length > 0 ? filenames[0] : ThumbnailUrlInputField.text;
    ThumbnailUrlInputField.text = filename;
    _currentMainModule.ThumbnailURL = filename;
  }

  public void UploadButtonClick() {
    StaticTagFinder.SteamWorkshopManager.UploadScenarioToWorkshop(EditorSTF.ModData);
  }

  public void UpdateButtonClick() {
    var modData = EditorSTF.ModData;
    // Convert.ToUInt64 throws on text that is not a whole number within ulong range, so nothing is
    // saved or sent in that case.
    var publishedFileId = Convert.ToUInt64(IdInputField.text);

    // The mod is saved to app data before the update request, while UploadButtonClick passes
    // ModData on without saving here.
    SiegeModSaver.SaveModToAppData(modData);
    StaticTagFinder.SteamWorkshopManager.UpdateWorkshopScenario(publishedFileId, modData);
  }

  private void RefreshUi() {
    UiUploadTabButton.image.color = _uploadTabActive ? SelectedColor : NotSelectedColor;
    UiUpdateTabButton.image.color = _uploadTabActive ? NotSelectedColor : SelectedColor;

    UploadInputHolder.gameObject.SetActive(_uploadTabActive);
    UpdateInputHolder.gameObject.SetActive(!_uploadTabActive);

    UploadButton.gameObject.SetActive(_uploadTabActive);
    UpdateButton.gameObject.SetActive(!_uploadTabActive);
  }

  /// <summary>
  /// Sets the hotkey controller's input-field flag; DeselectInputField clears it, so the two calls
  /// come in pairs.
  /// </summary>
  public void SelectInputField() {
    EditorHotkeysController.IsInputFieldActive = true;
  }

  public void DeselectInputField() {
    EditorHotkeysController.IsInputFieldActive = false;
  }
}
