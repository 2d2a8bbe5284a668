// Sends the page's diagnostic lines to the program's log (MapScriptingEngine.Log).
var DebuggingConsole = {
    log: function (message) {
        try { window.external.Log(String(message)); } catch (e) { }
    }
};
