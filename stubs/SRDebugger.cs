// Stand-in for SRDebugger: the delegate of SROptions.PropertyChanged (the panel itself is the start's `debug` command).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
