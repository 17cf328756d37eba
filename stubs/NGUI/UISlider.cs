// Stand-in for NGUI's UISlider (outside library, not served by any registry): a progress bar.
public class UISlider : UIProgressBar { }
