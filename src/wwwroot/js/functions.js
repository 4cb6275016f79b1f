// Los botones de los dos diálogos llaman a las mismas funciones sin argumentos: el estado dice
// cuál diálogo está abierto (redondo) y qué tramo del viaje se está armando (0 ida, 1 regreso).
var estado = { redondo: false, tramo: 0, origen: "", destino: "", fechas: [], corridas: [], viajes: [] };

var dinero = new Intl.NumberFormat("es-MX", { style: "currency", currency: "MXN" });

function $id(id) {
  return document.getElementById(id);
}

function crear(etiqueta, clase, texto) {
  var e = document.createElement(etiqueta);
  if (clase) e.className = clase;
  if (texto !== undefined) e.textContent = texto;
  return e;
}

function hoy() {
  var d = new Date();
  return d.getFullYear() + "-" + String(d.getMonth() + 1).padStart(2, "0") + "-" + String(d.getDate()).padStart(2, "0");
}

function duracion(minutos) {
  return Math.floor(minutos / 60) + " h " + String(minutos % 60).padStart(2, "0") + " min";
}

// Avisos: "" el de la página, "M" el del viaje sencillo, "MV" el del viaje redondo.
function aviso(caja, titulo, nota) {
  var alerta = $id("AlertDis" + caja);
  $id("titleAlert" + caja).textContent = titulo;
  $id("noteAlert" + caja).textContent = nota;
  alerta.classList.add("mostrar");
  clearTimeout(alerta.temporizador);
  alerta.temporizador = setTimeout(function () { alerta.classList.remove("mostrar"); }, 6000);
  alerta.onclick = function () { alerta.classList.remove("mostrar"); };
}

function avisoDialogo(titulo, nota) {
  aviso(estado.redondo ? "MV" : "M", titulo, nota);
}

function dialogo() {
  return $id(estado.redondo ? "ModalBusquedaV" : "ModalBusqueda");
}

// Sufijo de los contenedores del tramo: "" sencillo, "V" ida y "V2" regreso del viaje redondo.
function sufijo() {
  return !estado.redondo ? "" : estado.tramo === 0 ? "V" : "V2";
}

// Paso 1 corridas, 2 pasajeros, 3 asientos, 4 pago.
function paso(n) {
  var id = !estado.redondo ? "step" + n : "paso" + (n === 4 ? 7 : n + 3 * estado.tramo);
  bootstrap.Tab.getOrCreateInstance($id(id + "-tab")).show();
}

function viaje() {
  return estado.viajes[estado.tramo];
}

function llenarSelect(select, valores) {
  select.replaceChildren(new Option("Selecciona", ""));
  valores.forEach(function (v) { select.add(new Option(v, v)); });
}

function ViajeRedondo() {
  var redondo = $id("switch").checked;
  $id("EtiquetaRegreso").style.display = redondo ? "block" : "none";
  $id("FechaRegreso").style.display = redondo ? "block" : "none";
}

function FechaRetorno() {
  var salida = $id("DiaSalida").value, regreso = $id("DiaRegreso");
  regreso.min = salida;
  if (regreso.value && regreso.value < salida) regreso.value = "";
}

function CerrarMovil() {
  bootstrap.Modal.getOrCreateInstance($id("ModalMovil")).hide();
}

function openModal() {
  bootstrap.Modal.getOrCreateInstance($id("exampleModal")).show();
}

function BusquedaViaje() {
  var redondo = $id("switch").checked;
  var datos = { origen: $id("OrigenM").value, destino: $id("Destino").value, salida: $id("DiaSalida").value, regreso: $id("DiaRegreso").value };
  if (!datos.origen || !datos.destino || !datos.salida || (redondo && !datos.regreso)) {
    aviso("", "Faltan datos del viaje", "Elige origen, destino y fecha de salida" + (redondo ? ", y la fecha de regreso." : "."));
    return;
  }
  $id("AlertDis").classList.remove("mostrar");
  Reiniciar();
  estado = {
    redondo: redondo, tramo: 0, origen: datos.origen, destino: datos.destino,
    fechas: [datos.salida, datos.regreso], corridas: [], viajes: []
  };
  var movil = $id("ModalMovil");
  movil.addEventListener("hidden.bs.modal", function () {
    bootstrap.Modal.getOrCreateInstance(dialogo()).show();
  }, { once: true });
  bootstrap.Modal.getOrCreateInstance(movil).hide();
  CargarCorridas();
}

// Las corridas del tramo: la ida en step1 / paso1, el regreso en paso4.
function CargarCorridas() {
  var ida = estado.tramo === 0;
  var origen = ida ? estado.origen : estado.destino, destino = ida ? estado.destino : estado.origen;
  var fecha = estado.fechas[estado.tramo];
  var s = !estado.redondo ? "" : ida ? "V" : "R";
  $id("Salidas" + s).textContent = origen + " → " + destino + ", " + fecha;
  var url = "/Home/Corridas?origen=" + encodeURIComponent(origen) + "&destino=" + encodeURIComponent(destino) + "&fecha=" + fecha;
  return fetch(url).then(function (r) { return r.json(); }).then(function (corridas) {
    estado.corridas = corridas;
    MostrarCorridas(corridas);
  });
}

function MostrarCorridas(corridas) {
  var s = !estado.redondo ? "" : estado.tramo === 0 ? "V" : "R";
  var lista = $id("Corridas" + s);
  lista.replaceChildren();
  if (corridas.length === 0) {
    lista.append(crear("p", "sin-corridas", "No hay corridas para esta ruta, fecha y horario."));
    return;
  }
  corridas.forEach(function (c) {
    var fila = crear("div", "corrida d-flex align-items-center gap-3 border rounded p-2 mb-2");
    fila.append(
      crear("strong", "", c.Salida),
      crear("span", "", duracion(c.Duracion)),
      crear("span", "", c.Servicio),
      crear("span", "", dinero.format(c.Precio)),
      crear("span", "", c.Disponibles + " asientos libres"));
    var elegir = crear("button", "btn btn-primary btn-sm ms-auto", c.Disponibles > 0 ? "Seleccionar" : "Agotado");
    elegir.type = "button";
    elegir.disabled = c.Disponibles === 0;
    elegir.onclick = function () { ElegirCorrida(c); };
    fila.append(elegir);
    lista.append(fila);
  });
}

// El orden ("order") y el horario ("horario") elegidos en el diálogo abierto se aplican juntos.
var horarios = { "Madrugada": [0, 6], "Mañana": [6, 12], "Tarde": [12, 18], "Noche": [18, 24] };
var ordenes = {
  "Precio": function (a, b) { return a.Precio - b.Precio; },
  "Duracion": function (a, b) { return a.Duracion - b.Duracion; },
  "Salida": function (a, b) { return a.Salida.localeCompare(b.Salida); }
};

function OrdenarCorridas() {
  var orden = dialogo().querySelector("input[name=order]:checked");
  var horario = dialogo().querySelector("input[name=horario]:checked");
  var corridas = estado.corridas.slice();
  if (orden) corridas.sort(ordenes[orden.value]);
  if (horario) {
    corridas = corridas.filter(function (c) {
      var hora = parseInt(c.Salida, 10);
      return hora >= horarios[horario.value][0] && hora < horarios[horario.value][1];
    });
  }
  MostrarCorridas(corridas);
}

function ElegirCorrida(corrida) {
  var anterior = estado.tramo === 1 ? estado.viajes[0].Pasajeros : [];
  estado.viajes[estado.tramo] = { corrida: corrida, Fecha: estado.fechas[estado.tramo], Pasajeros: [], pisos: [], ocupados: [], piso: 0 };
  var s = sufijo();
  var cantidad = crear("select", "form-select w-auto");
  cantidad.id = "CantidadBoletos" + s;
  for (var n = 1; n <= Math.min(5, corrida.Disponibles); n++) cantidad.add(new Option(n + (n === 1 ? " boleto" : " boletos"), n));
  cantidad.value = String(Math.min(Math.max(anterior.length, 1), cantidad.options.length));
  cantidad.onchange = function () { MostrarNombres(NombresEscritos()); };
  $id("SelectBoletos" + s).replaceChildren(cantidad);
  MostrarNombres(anterior.map(function (p) { return p.Nombre; }));
  paso(2);
}

function NombresEscritos() {
  return Array.from($id("Asientos" + sufijo()).querySelectorAll("input")).map(function (i) { return i.value.trim(); });
}

function MostrarNombres(nombres) {
  var s = sufijo(), cantidad = parseInt($id("CantidadBoletos" + s).value, 10);
  var contenedor = $id("Asientos" + s);
  contenedor.replaceChildren();
  for (var i = 0; i < cantidad; i++) {
    var nombre = crear("input", "form-control mb-2");
    nombre.placeholder = "Nombre completo del pasajero " + (i + 1);
    nombre.value = nombres[i] || "";
    contenedor.append(nombre);
  }
}

function Regresar1() {
  paso(1);
}

function ListarAsientos() {
  var nombres = NombresEscritos();
  if (nombres.some(function (n) { return n === ""; })) {
    avisoDialogo("Faltan nombres", "Escribe el nombre de cada pasajero.");
    return;
  }
  var v = viaje();
  v.Pasajeros = nombres.map(function (n) { return { Nombre: n, Asiento: null }; });
  fetch("/Home/Asientos?corrida=" + v.corrida.Id + "&fecha=" + v.Fecha)
    .then(function (r) { return r.json(); })
    .then(function (asientos) {
      v.pisos = asientos.Pisos;
      v.ocupados = asientos.Ocupados;
      v.piso = 0;
      var s = sufijo();
      $id("SeleccionAsiento" + s).textContent = v.corrida.Salida + " · " + v.corrida.Servicio + " · " +
        (estado.tramo === 0 ? estado.origen + " → " + estado.destino : estado.destino + " → " + estado.origen) + " · " + v.Fecha;
      var pisos = $id("SeleccionarPiso" + s);
      pisos.replaceChildren();
      if (v.pisos.length > 1) {
        v.pisos.forEach(function (_, i) {
          var boton = crear("button", "btn btn-outline-primary btn-sm me-2", i === 0 ? "Planta baja" : "Planta alta");
          boton.type = "button";
          boton.onclick = function () { v.piso = i; MostrarAutobus(); };
          pisos.append(boton);
        });
      }
      MostrarAutobus();
      paso(3);
    });
}

// Los asientos se numeran seguidos a través de los pisos: el primero del piso sigue al último del anterior.
function MostrarAutobus() {
  var v = viaje(), s = sufijo();
  var primero = 1 + v.pisos.slice(0, v.piso).reduce(function (a, b) { return a + b; }, 0);
  var autobus = crear("div", "autobus");
  var fila;
  for (var n = primero; n < primero + v.pisos[v.piso]; n++) {
    if ((n - primero) % 4 === 0) autobus.append(fila = crear("div", "fila"));
    var asiento = crear("button", "asiento", String(n));
    asiento.type = "button";
    asiento.dataset.asiento = n;
    if (v.ocupados.indexOf(n) >= 0) {
      asiento.classList.add("ocupado");
      asiento.disabled = true;
    }
    if (v.Pasajeros.some(function (p) { return p.Asiento === n; })) asiento.classList.add("elegido");
    asiento.onclick = ElegirAsiento;
    fila.append(asiento);
    if ((n - primero) % 4 === 1) fila.append(crear("span", "pasillo"));
  }
  $id("Autobus" + s).replaceChildren(autobus);
  MostrarElegidos();
}

function ElegirAsiento(evento) {
  var n = parseInt(evento.currentTarget.dataset.asiento, 10), pasajeros = viaje().Pasajeros;
  var dueno = pasajeros.find(function (p) { return p.Asiento === n; }) || pasajeros.find(function (p) { return p.Asiento === null; });
  if (!dueno) return;
  dueno.Asiento = dueno.Asiento === n ? null : n;
  MostrarAutobus();
}

function MostrarElegidos() {
  var lista = $id("SeleccionAsientos" + sufijo());
  lista.replaceChildren();
  viaje().Pasajeros.forEach(function (p) {
    lista.append(crear("div", "", p.Nombre + ": " + (p.Asiento === null ? "sin asiento" : "asiento " + p.Asiento)));
  });
}

function Regresar2() {
  paso(2);
}

function MetodoPago() {
  if (viaje().Pasajeros.some(function (p) { return p.Asiento === null; })) {
    avisoDialogo("Faltan asientos", "Elige un asiento para cada pasajero.");
    return;
  }
  if (estado.redondo && estado.tramo === 0) {
    estado.tramo = 1;
    CargarCorridas();
    paso(1);
  } else {
    paso(4);
  }
}

function Regresar3() {
  paso(3);
}

function PrepararPago() {
  var pago = !estado.redondo ? "step4" : "paso7";
  var metodo = $id(pago).querySelector("form input[name=metodo_pago]:checked");
  if (!metodo) {
    avisoDialogo("Método de pago", "Elige un método de pago.");
    return;
  }
  var compra = {
    MetodoPago: metodo.value,
    Viajes: estado.viajes.map(function (v) { return { Corrida: v.corrida.Id, Fecha: v.Fecha, Pasajeros: v.Pasajeros }; })
  };
  fetch("/Home/Comprar", { method: "POST", headers: { "Content-Type": "application/json" }, body: JSON.stringify(compra) })
    .then(function (r) {
      return r.ok ? r.json() : r.text().then(function (t) { throw new Error(t); });
    })
    .then(function (venta) {
      $id(estado.redondo ? "MetodoPagoV2" : "MetodoPagoV").replaceChildren(
        crear("h5", "", "Boletos: " + venta.Boletos.join(", ")),
        crear("p", "", "Total: " + dinero.format(venta.Total)),
        crear("p", "", venta.Pagado ? "Pago realizado." : "Tus boletos quedan pendiente de pago."));
    })
    .catch(function (e) { avisoDialogo("No se pudo comprar", e.message); });
}

// Vacía ambos asistentes y los deja en su primer paso.
function Reiniciar() {
  ["Salidas", "Corridas", "SelectBoletos", "Asientos", "SeleccionAsiento", "SeleccionarPiso", "Autobus", "SeleccionAsientos", "MetodoPago"]
    .forEach(function (id) {
      ["", "V", "V2", "R"].forEach(function (s) { if ($id(id + s)) $id(id + s).replaceChildren(); });
    });
  document.querySelectorAll("input[name=order], input[name=horario], input[name=metodo_pago]").forEach(function (r) { r.checked = false; });
  ["step1", "paso1"].forEach(function (id) { bootstrap.Tab.getOrCreateInstance($id(id + "-tab")).show(); });
}

function CerrarBusqueda() {
  bootstrap.Modal.getOrCreateInstance(dialogo()).hide();
  Reiniciar();
}

function BuscarTicket() {
  var numero = $id("NumeroTicket").value.trim();
  if (!numero) {
    aviso("", "Número de ticket", "Escribe el número de tu boleto.");
    return;
  }
  fetch("/Home/Ticket?numero=" + encodeURIComponent(numero)).then(function (r) {
    if (!r.ok) {
      aviso("", "Boleto no encontrado", "No hay ningún boleto con el número " + numero + ".");
      return;
    }
    return r.json().then(function (b) {
      aviso("", "Boleto " + b.Numero, b.Pasajero + " · " + b.Origen + " → " + b.Destino + " · " + b.Fecha + " · " + b.Salida +
        " · Asiento " + b.Asiento + " · " + dinero.format(b.Precio) + " · " + (b.Pagado ? "Pagado" : "Pendiente de pago"));
    });
  });
}

(function () {
  $id("CYear").textContent = new Date().getFullYear();
  $id("DiaSalida").min = hoy();

  fetch("/Home/Origenes").then(function (r) { return r.json(); }).then(function (origenes) {
    llenarSelect($id("OrigenM"), origenes);
  });
  llenarSelect($id("Destino"), []);
  $id("OrigenM").addEventListener("change", function () {
    fetch("/Home/Destinos?origen=" + encodeURIComponent(this.value)).then(function (r) { return r.json(); }).then(function (destinos) {
      llenarSelect($id("Destino"), destinos);
    });
  });

  var buscar = crear("button", "btn btn-primary btn-sm ms-2", "Buscar viaje");
  buscar.type = "button";
  buscar.onclick = function () { bootstrap.Modal.getOrCreateInstance($id("ModalMovil")).show(); };
  $id("FormTicket").append(buscar);

  document.querySelectorAll("input[name=order], input[name=horario]").forEach(function (radio) {
    radio.addEventListener("change", OrdenarCorridas);
  });

  fetch("/Home/Destinos").then(function (r) { return r.json(); }).then(function (destinos) {
    destinos.forEach(function (d) {
      var slide = crear("div", "swiper-slide destino");
      slide.append(crear("h2", "", d));
      $id("swiper").append(slide);
    });
    new Swiper(".portfolio-details-slider", {
      loop: true,
      autoplay: { delay: 5000 },
      pagination: { el: ".swiper-pagination", clickable: true }
    });
  });
})();
