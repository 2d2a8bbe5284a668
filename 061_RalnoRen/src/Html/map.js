// My Location's map script (tags in quotes are filled in by MapHtmlProvider): the position markers and radius, the
// GPS and follow controls, the point-of-interest search and layers, and the notification line. It calls the
// program through window.external (MapScriptingEngine) and is called by WebBrowserController.
var MyLocation = (function () {
    var startLatitude = "@STARTING_LAT", startLongitude = "@STARTING_LON";
    var text = {
        gpsRadio: "@GPS_RADIO_TEXT", on: "@ON_TEXT", off: "@OFF_TEXT",
        trackOn: "@TRACK_MY_LOCATION_TOOLTIP_ON", trackOff: "@TRACK_MY_LOCATION_TOOLTIP_OFF",
        pointsOfInterest: "@POINTS_OF_INTEREST", searchFor: "@SEARCH_FOR_POI_TEXT", status: "@STATUS_TEXT",
        km: "@APPROX_KM_FROM_TEXT", miles: "@APPROX_MILES_FROM_TEXT", acquired: "@ACQUIRED_TEXT", requesting: "@REQUESTING_TEXT",
        clear: "@CLEAR_TEXT", birdsEye: "@BIRDS_EYE_TEXT", road: "@ROAD_TEXT", londonStreetMap: "@LONDON_STREET_MAP_TEXT",
        ordnanceSurveyMap: "@ORDNANCE_SURVEY_MAP_TEXT", automatic: "@AUTOMATIC_TEXT", zoomIn: "@ZOOM_IN_TEXT", zoomOut: "@ZOOM_OUT_TEXT",
        pan: "@PAN_CONTROL_TEXT", culture: "@CULTURE", approxDistanceFrom: "@APPROX_DISTANCE_FROM_TEXT", distanceFrom: "@DISTANCE_FROM_TEXT"
    };
    var layers = "@LAYEROBJECTS";
    var stationaryIntervalDelay = "@STATIONARYINTERVALDELAY";
    var refreshLayerIntervalDelay = "@REFRESH_LAYER_INTERVAL_DELAY";

    var map = null, positionMarker = null, radius = null, pois = [];
    var poiDistanceString = "", gpsOn = false, searchLayer = null;

    function external() { return window.external; }
    function location(latitude, longitude) { return new Microsoft.Maps.Location(latitude, longitude); }

    function circle(center, miles, colour) {
        var points = [], earthRadiusMiles = 3959, d = miles / earthRadiusMiles;
        var lat = center.latitude * Math.PI / 180, lon = center.longitude * Math.PI / 180;
        for (var a = 0; a <= 360; a += 10) {
            var b = a * Math.PI / 180;
            var plat = Math.asin(Math.sin(lat) * Math.cos(d) + Math.cos(lat) * Math.sin(d) * Math.cos(b));
            var plon = lon + Math.atan2(Math.sin(b) * Math.sin(d) * Math.cos(lat), Math.cos(d) - Math.sin(lat) * Math.sin(plat));
            points.push(location(plat * 180 / Math.PI, plon * 180 / Math.PI));
        }
        return new Microsoft.Maps.Polygon(points, { strokeColor: Microsoft.Maps.Color.fromHex(colour === "red" ? "#c00000" : "#808080") });
    }

    function moveMarker(latitude, longitude, infoText, icon) {
        if (positionMarker) map.entities.remove(positionMarker);
        positionMarker = new Microsoft.Maps.Pushpin(location(latitude, longitude), { icon: icon, text: "", typeName: "position" });
        positionMarker.infoText = infoText;
        map.entities.push(positionMarker);
    }

    function drawLayers() {
        var html = text.pointsOfInterest + ": ";
        for (var i = 0; i < layers.length; i++) {
            html += "<label title=\"" + layers[i].tooltip + "\"><input type=\"checkbox\" " + (layers[i].displayed ? "checked=\"checked\" " : "") +
                "onclick=\"MyLocation.toggleLayer(" + i + ", this.checked);\" /><img src=\"" + layers[i].iconId + ".png\" alt=\"\" /></label>";
        }
        document.getElementById("layers").innerHTML = html;
    }

    return {
        load: function () {
            map = new Microsoft.Maps.Map(document.getElementById("map"), {
                center: location(parseFloat(startLatitude), parseFloat(startLongitude)), zoom: 6, mapTypeId: Microsoft.Maps.MapTypeId.road
            });
            Microsoft.Maps.Events.addHandler(map, "viewchangestart", function () { external().UserInteractedWithMap(); });
            Microsoft.Maps.Events.addHandler(map, "click", function () { external().UserClickedTheMap(); });
            document.getElementById("searchText").title = text.searchFor;
            drawLayers();
            external().MapLoaded();
        },
        search: function () {
            var query = document.getElementById("searchText").value;
            var center = positionMarker ? positionMarker.getLocation() : map.getCenter();
            external().SearchStarted();
            external().DoLocalSearch(query, String(center.longitude), String(center.latitude));
        },
        bingSearchCompleted: function (results) {
            for (var i = 0; i < pois.length; i++) map.entities.remove(pois[i]);
            pois = [];
            for (var j = 0; j < results.length; j++) {
                var pin = new Microsoft.Maps.Pushpin(location(results[j].latitude, results[j].longitude), { icon: "uncategorisedPoi.png" });
                pin.infoText = results[j].name + " - " + poiDistanceString + ": " + results[j].distance + " " + text.km;
                map.entities.push(pin);
                pois.push(pin);
            }
            external().SearchComplete();
        },
        toggleLayer: function (index, visible) {
            layers[index].displayed = visible;
            external().LayerToggled(layers[index].categoryId, visible);
        },
        toggleGps: function () { if (gpsOn) external().GpsDisable(); else external().GpsEnable(); },
        flipRefreshState: function () { external().DoFlipRefreshState(); },
        setPoiDistanceString: function (value) { poiDistanceString = value; },
        moveGpsMarker: function (latitude, longitude, infoText, zoomAndPan) {
            moveMarker(latitude, longitude, infoText, "myMarker.png");
            if (zoomAndPan) map.setView({ center: location(latitude, longitude), zoom: 15 });
        },
        moveCellIDMarker: function (latitude, longitude, infoText) { moveMarker(latitude, longitude, infoText, "myMarker.png"); },
        drawRadius: function (miles, colour) {
            if (radius) map.entities.remove(radius);
            radius = circle(positionMarker.getLocation(), miles, colour);
            map.entities.push(radius);
        },
        drawRadiusAndCenterScaleMap: function (miles, colour) {
            MyLocation.drawRadius(miles, colour);
            map.setView({ bounds: Microsoft.Maps.LocationRect.fromLocations(radius.getLocations()) });
        },
        forcePositionMarkerInfoboxToBeShown: function () { MyLocation.updateNotificationArea(positionMarker.infoText); },
        refreshRegularlyTriggeredWithGps: function () { if (positionMarker) map.setView({ center: positionMarker.getLocation() }); },
        refreshStateFlipped: function (isRefreshing) {
            document.getElementById("trackButton").src = isRefreshing ? "targetPressedIcon.png" : "targetIcon.png";
            document.getElementById("trackButton").title = isRefreshing ? text.trackOn : text.trackOff;
        },
        enableFindControl: function () { document.getElementById("searchText").disabled = false; },
        updateNotificationArea: function (value) { document.getElementById("notification").innerHTML = value; },
        internetConnectionRestored: function () { MyLocation.updateNotificationArea(""); },
        noInternetConnectivity: function () { MyLocation.updateNotificationArea(text.status + ": " + text.requesting); },
        gpsDeviceNotPresent: function () { gpsOn = false; document.getElementById("gpsButton").style.display = "none"; },
        gpsDevicePresentAndTurnedOff: function () { gpsOn = false; document.getElementById("gpsButton").src = "gpsOff.png"; },
        gpsDevicePresentAndTurnedOn: function () { gpsOn = true; document.getElementById("gpsButton").src = "gpsOn.png"; },
        gpsFixAcquired: function () { document.getElementById("gpsButton").title = text.gpsRadio + ": " + text.acquired; },
        noGpsFixAvailable: function () { document.getElementById("gpsButton").title = text.gpsRadio + ": " + text.requesting; }
    };
})();
