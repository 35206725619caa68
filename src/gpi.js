// Hover box for the result links: shows the values of the <record> (from List.GenerationXML,
// put in the page) whose id is the link's id, beside the link.
function showRecordInfo_gpi(a) {
    var records = document.getElementsByTagName("record");
    for (var i = 0; i < records.length; i++) {
        if (records[i].getAttribute("id") != a.id) {
            continue;
        }
        var box = document.createElement("div");
        box.id = "recordInfo_gpi";
        box.style.cssText = "position:absolute;background:#ffffe0;border:1px solid #999;padding:4px;font-size:12px";
        for (var j = 0; j < records[i].attributes.length; j++) {
            var line = document.createElement("div");
            line.appendChild(document.createTextNode(records[i].attributes[j].name + ": " + records[i].attributes[j].value));
            box.appendChild(line);
        }
        var rect = a.getBoundingClientRect();
        box.style.left = (rect.right + window.pageXOffset + 8) + "px";
        box.style.top = (rect.top + window.pageYOffset) + "px";
        document.body.appendChild(box);
        return;
    }
}

function removeRecordInfo_gpi(a) {
    var box = document.getElementById("recordInfo_gpi");
    if (box) {
        box.parentNode.removeChild(box);
    }
}
