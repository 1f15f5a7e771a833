// Stand-in for the offline 3D player of Melronor.Export.CadTwinMedia (the scene3d, film and
// 3D Build Show pages). The real player is a renderer that is not part of this checkout; this
// plain script reads the page's `bundle` and writes what it holds (project, works, stations or
// scene objects, chapters) into #engineering-media as text and lists, and updates #status.
// It draws nothing and uses no WebGL. It is embedded gzip-packed, as the loader reads it, as
// OfflineThreeRuntime.dat and OfflineBuildShowRuntime.dat (see README, Stand-ins).
(function () {
  var root = document.getElementById('engineering-media');
  var status = document.getElementById('status');
  function el(tag, text) {
    var node = document.createElement(tag);
    if (text !== undefined) node.textContent = String(text);
    return node;
  }
  function section(title, rows) {
    var box = el('section');
    box.appendChild(el('h2', title + ' (' + rows.length + ')'));
    var list = el('ul');
    rows.forEach(function (row) { list.appendChild(el('li', row)); });
    box.appendChild(list);
    root.appendChild(box);
  }
  function pos(p) {
    return Array.isArray(p) ? '(' + p.map(function (v) { return Number(v).toFixed(2); }).join(', ') + ')' : '';
  }
  var b = (typeof bundle === 'object' && bundle) ? bundle : {};
  var works = Array.isArray(b.works) ? b.works : [];
  var stations = Array.isArray(b.stations) ? b.stations
    : (b.scene && Array.isArray(b.scene.objects) ? b.scene.objects : []);
  // A Build Show's chapters are its timed cues (the ...AtSec keys of bundle.buildShow, fx and
  // compareModes), each running to the next cue or to the end of the show.
  function cues(o, out) {
    Object.keys(o || {}).forEach(function (k) {
      if (/AtSec$/.test(k) && typeof o[k] === 'number') out.push({ title: k, startSeconds: o[k] });
      else if (o[k] && typeof o[k] === 'object' && !Array.isArray(o[k])) cues(o[k], out);
    });
    return out.sort(function (x, y) { return x.startSeconds - y.startSeconds; });
  }
  var chapters = Array.isArray(b.chapters) ? b.chapters : cues(b.buildShow, []).map(function (c, i, all) {
    c.endSeconds = i + 1 < all.length ? all[i + 1].startSeconds : b.buildShow.durationSeconds;
    return c;
  });
  root.appendChild(el('h1', b.project || 'Melronor'));
  root.appendChild(el('p', 'mode: ' + (b.mode || b.schema || 'scene')
    + (b.sceneId ? ', scene ' + b.sceneId : '')
    + (b.durationSeconds ? ', ' + b.durationSeconds + ' s' : '')));
  section('Works', works.map(function (w) {
    return (w.qualifiedId || w.id) + ' [' + (w.system || '') + '/' + (w.flow || '') + '] ' + (w.durationMs || 0) + ' ms';
  }));
  section('Stations', stations.map(function (s) {
    var works = Array.isArray(s.boundWorks) ? s.boundWorks.map(function (w) {
      return typeof w === 'object' && w ? (w.label || w.workId || '') : String(w);
    }) : [];
    return (s.id || s.name || s.assetTypeId || s.asset_type_id || '?') + ' ' + (s.role || s.type || '') + ' ' + pos(s.position)
      + (works.length ? ' works: ' + works.join(', ') : '');
  }));
  section('Chapters', chapters.map(function (c) {
    return (c.title || c.label || c.id || '?')
      + (c.startSeconds !== undefined ? ' ' + c.startSeconds + '-' + c.endSeconds + ' s' : '');
  }));
  status.textContent = 'Offline player stand-in: ' + works.length + ' works, ' + stations.length
    + ' stations, ' + chapters.length + ' chapters (no 3D rendering in this build).';
})();
